// Stand-in for the maker's common library (SkyVu.Common.Enums): what a request entity asks of its service.
namespace SkyVu.Common.Enums
{
	/// <summary>
	/// Carried in an entity's MethodType: GET reads, POST creates, PUT updates.
	/// </summary>
	public enum MethodTypes
	{
		GET = 0,
		POST,
		PUT
	}
}
