// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): an error reply.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	/// <summary>
	/// A reply whose ErrorCode is below zero is a failure (SkyVu.Common.Enums.ErrorCodes).
	/// </summary>
	public class ErrorEntity : BaseEntity
	{
		public int ErrorCode { get; set; }
	}
}
