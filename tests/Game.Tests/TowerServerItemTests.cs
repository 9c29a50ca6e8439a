/*
 * Parses a game item from service JSON and has a Knight tower take it over, checking the copied id
 * and title, the sale-discounted prices, and the attribute values carried into the tower and its
 * one talent.
 */
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using Xunit;

/// <summary>
/// A tower takes its prices, stats and talent prices from the game item the game network sends.
/// </summary>
public class TowerServerItemTests
{
	private const string KnightItemJson =
		"{\"GameItemId\":42,\"Title\":\"Knight\",\"Description\":\"Guards a lane.\",\"GasCost\":40,\"JouleCost\":999,\"SalesPercent\":10," +
		"\"Attributes\":[{\"GameItemAttributeType\":105,\"Value\":250,\"StringValue\":\"10;20\"}," +
		"{\"GameItemAttributeType\":1000,\"Value\":75,\"StringValue\":\"\"}," +
		"{\"GameItemAttributeType\":200,\"Value\":30,\"StringValue\":\"1500,2;999,3\"}]}";

	[Fact]
	public void TowerIsPricedAndTunedFromTheServiceItemOnSale()
	{
		GameItem item = new GameItem();
		Assert.True(item.Populate(KnightItemJson));

		TowerTalent health = new TowerTalent();
		Inspector.Set(health, "_talent", TowerTalentName.Health);
		Tower tower = new Tower(TowerName.Knight, false, 8, 50, TowerType.Offense, 7);
		Inspector.Set(tower, "_talentTreeA", new List<TowerTalent> { health });
		Inspector.Set(tower, "_talentTreeB", new List<TowerTalent>());

		tower.PopulateWithGameItem(item);

		Assert.Equal(42, tower.GameItemId);
		Assert.Equal("Knight", tower.TowerTitle);
		// 10% off, the cut truncated: 999 - 99 and 40 - 4.
		Assert.Equal(900, tower.TowerFreemiumPrice);
		Assert.Equal(36, tower.TowerPremiumPrice);
		Assert.Equal(250f, tower.BaseHP);
		Assert.Equal(75, tower.Cost);
		Assert.Equal(30, tower.PremiumTalentCost);
		// Only the leading entries trace to the item: "10;20" gives stat increases 10 and 20, and
		// "1500,2;999,3" gives freemium costs 1500 and 999, cut 10% to 1350 and 900, with premium
		// costs 2 and 3 left uncut.
		Assert.Equal(new List<float> { 10, 20, 3, 4, 5 }, health.StatIncreases);
		Assert.Equal(new List<int> { 1350, 900, 2000, 3000, 4000 }, health.FreemiumCosts);
		Assert.Equal(new List<int> { 2, 3, 0, 1, 2 }, health.PremiumCosts);
	}
}
