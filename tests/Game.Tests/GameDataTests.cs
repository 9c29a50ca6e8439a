/*
 * Reads the game's data files through their readers and checks the shapes and values that the game
 * relies on. The campaign test loads every level of three campaigns into a Level and checks each
 * enemy and tower name against the catalogues. The versus and IAP test checks value types. The
 * catalogue tests look towers and enemies up by enum, label id and name, then let a service item
 * and saved talents change a tower's price and stats.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game's data files as their readers take them: the campaigns' and the versus level data, the
/// tower and enemy catalogues (tuned by the service's items and the player's talents), the IAP
/// data.
/// </summary>
public class GameDataTests : FrameLoopTest
{
    [Fact]
    public void EveryCampaignLevelTheMapOffersLoadsIntoALevelWithCatalogueTowersAndEnemies()
    {
        using (new CampaignBoard())
        {
            for (int campaign = 1; campaign <= 3; campaign++)
            {
                // 3 campaigns × 10 levels gives 30 levels read, each populated after the new Level
                // has had one frame to start.
                for (int levelNumber = 1; levelNumber <= 10; levelNumber++)
                {
                    Hashtable data = ReadFromJson.GetLevelData("Campaign" + campaign, "Campaign" + campaign, "Level " + levelNumber);
                    Level level = new GameObject("Level").AddComponent<Level>();
                    Player.RunFrame();
                    level.Populate(data);

                    ArrayList enemies = (ArrayList)data["enemies"];
                    Assert.NotEmpty(enemies);
                    // Order matters: the level's enemies must match the file's list entry for
                    // entry.
                    Assert.Equal(enemies.Cast<string>(), level.Enemies);
                    // The out variables are declared outside the lambdas because a lambda cannot
                    // declare them itself.
                    Enemy enemy;
                    Assert.All(level.Enemies, name => Assert.True(EnemyInfo.Instance.GetEnemy(name, out enemy), name));
                    Tower tower;
                    foreach (string key in new[] { "towers", "recommended" })
                    {
                        Assert.All(((ArrayList)data[key]).Cast<string>(), name => Assert.True(TowerInfo.Instance.GetTower(name, out tower), name));
                    }
                    // Each Level is destroyed before the next, so only one is alive at a time.
                    Object.Destroy(level.gameObject);
                }
            }
            // Exceptions are checked while the board is still open, as well as again when the test
            // is disposed.
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void VersusLevelHoldsTheSpawnersNumbersAndEnemiesAndTheIapDataItsCategories()
    {
        Hashtable data = ReadFromJson.GetLevelData("Multiplayer", "Multiplayer", "Level 1");
        string[] numbers = { "baseSpawnRate", "baseThreat", "threatIncrement", "maximumThreat", "threatDecayAmount", "threatDecayInterval",
            "spawnRateIncrement", "minimumSpawnRate", "waveThreat", "waveThreatIncrement", "maximumWaveThreat", "waveSpawnRate",
            "waveSpawnRateIncrement", "minimumWaveSpawnRate", "updateFrequency", "waveFrequency", "waveFrequencyIncrement",
            "minimumWaveFrequency", "waveDuration", "waveDurationIncrement", "maximumWaveDuration" };
        // All 21 spawner values must be read as double.
        Assert.All(numbers, key => Assert.IsType<double>(data[key]));
        Assert.NotEmpty((ArrayList)data["enemies"]);

        ArrayList categories = (ArrayList)ReadFromJson.GetIAPData("IAPItemData")["data"];
        Assert.NotEmpty(categories);
        foreach (Hashtable category in categories)
        {
            Assert.IsType<string>(category["name"]);
            foreach (Hashtable item in (ArrayList)category["itemData"])
            {
                Assert.IsType<string>(item["name"]);
                Assert.IsType<string>(item["description"]);
                // An item's cost must be read as int, unlike the level file's numbers.
                Assert.IsType<int>(item["cost"]);
            }
        }
        // Campaign1 has levels 1 to 10 only, so asking for level 11 gives null.
        Assert.Null(ReadFromJson.GetLevelData("Campaign1", "Campaign1", "Level 11"));
    }

    [Fact]
    public void TowerCatalogueIsTunedByTheServiceItemAndTheSavedTalentsAndListsTheOwnedTowersByType()
    {
        using (new CampaignBoard())
        {
            TowerInfo towers = TowerInfo.Instance;
            Tower knight = towers.GetTower(TowerName.Knight);
            Assert.Same(knight, towers.GetTower(knight.LabelId));
            Tower byName;
            Assert.True(towers.GetTower("Knight", out byName));
            Assert.Same(knight, byName);
            Assert.False(towers.GetTower("Nothing", out byName));
            // Hero, Fortress and Campaign towers never appear in the upgrade menu.
            Assert.All(towers.GetUpgradeMenuTowers(), t => Assert.DoesNotContain(t.Type, new[] { TowerType.Hero, TowerType.Fortress, TowerType.Campaign }));
            Assert.Contains(knight, towers.GetTowers(TowerType.Offense));

            Assert.DoesNotContain("Knight", DataManager.Instance.GetOffenseTowers());
            DataManager.Instance.AddTower(TowerName.Knight);
            DataManager.Instance.AddTower("Generator");
            // Each owned-tower list holds only towers of its own type: Knight is listed under
            // offense, Generator under generators, and the demo list stays empty.
            Assert.Equal(new[] { "Knight" }, DataManager.Instance.GetOffenseTowers());
            Assert.Equal(new[] { "Generator" }, DataManager.Instance.GetGeneratorTowers());
            Assert.Empty(DataManager.Instance.GetDemoTowers());

            // The service's item for the tower's label: its price and stats.
            GameItem item = new GameItem { GameItemId = 7, Title = "Knight", Description = "A knight.", JouleCost = 3000, GasCost = 5 };
            item.Attributes.Add(new GameItem.GameItemAttribute { GameItemAttributeType = 1000, Value = 140, StringValue = string.Empty });
            item.Attributes.Add(new GameItem.GameItemAttribute { GameItemAttributeType = 1, Value = 3, StringValue = string.Empty });
            // The item is stored under the tower's label id, which is the key GetUserItems reads
            // it by.
            DataManager.Instance.GameItemDictionary[knight.LabelId] = item;
            // Saved talents: B2 (build time) at level 2, and the premium talent.
            DataManager.Instance.SavedUpgradeData[TowerName.Knight] = new List<int> { 0, 0, 0, 2, 1 };
            // GetUserItems applies the service item and the saved talents to the catalogue's
            // Knight.
            towers.GetUserItems();

            Assert.Equal(3000, knight.TowerFreemiumPrice);
            // Attribute type 1000 becomes Cost, 140, and type 1 becomes BaseDamage, 3.
            Assert.Equal(140, knight.Cost);
            Assert.Equal(3f, knight.BaseDamage);
            // The talent at index 3 is at level 2, so the build cooldown is expected to be the
            // base 10 less 2, which is 8.
            Assert.Equal(10 - 2, knight.BuildCooldown);
            // The final 1 in the saved list turns the premium talent on.
            Assert.True(knight.PremiumTalent);

        }
    }

    [Fact]
    public void EnemyCostComesFromTheCatalogueUnlessTheServiceSendsOne()
    {
        using (new CampaignBoard())
        {
            Enemy huggabull;
            Assert.True(EnemyInfo.Instance.GetEnemy("Huggabull", out huggabull));
            Assert.Equal(50, EnemyInfo.Instance.GetEnemyCost(EnemyName.Huggabull));
            // An enemy name of NONE costs 0.
            Assert.Equal(0, EnemyInfo.Instance.GetEnemyCost(EnemyName.NONE));

            DataManager.Instance.GameItemDictionary[huggabull.LabelId] = new GameItem { JouleCost = 65 };
            // A service item for the label overrides the catalogue's cost of 50 with 65.
            Assert.Equal(65, EnemyInfo.Instance.GetEnemyCost(EnemyName.Huggabull));

            DataManager.Instance.AddEnemy("Huggabull");
            Assert.Contains(huggabull.LabelId, DataManager.Instance.GetOwnedLabelIds());
        }
    }
}
