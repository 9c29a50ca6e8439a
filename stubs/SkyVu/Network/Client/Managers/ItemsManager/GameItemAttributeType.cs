// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager): attribute codes of a game item.
namespace SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager
{
	/// <summary>
	/// The codes the service stores in GameItem.GameItemAttribute.GameItemAttributeType (Tower,
	/// SpawnData and FortressTowerController read the same codes as numbers).
	/// </summary>
	public enum GameItemAttributeType
	{
		Damage = 1,
		FireRate = 6,
		Ammo = 7,
		ReloadTime = 8,
		MaxHealth = 105,
		TowerSpecial1 = 1095,
		TowerSpecial2 = 1096,
		TowerSpecial3 = 1097,
		TowerSpecial4 = 1098,
		TowerSpecial5 = 1099
	}
}
