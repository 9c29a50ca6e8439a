// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): an account attached to a user.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class AccountEntity : BaseEntity
	{
		public string Email { get; set; }
		public int AccountTypeId { get; set; }
	}
}
