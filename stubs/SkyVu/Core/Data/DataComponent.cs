// Stand-in for the maker's engine library (SkyVuEngine.Core.Data): one part of the local save.
namespace SkyVuEngine.Core.Data
{
	/// <summary>
	/// Base of the parts LocalPersistantData saves: every public field and property is written as
	/// JSON and read back into the same part.
	/// </summary>
	public abstract class DataComponent
	{
	}
}
