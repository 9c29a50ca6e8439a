using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// A campaign level as the campaign manager starts it: its level data, its spawner's waves, its
/// lanes and fortresses, its joules and its end.
/// </summary>
public class CampaignLevelTests : FrameLoopTest
{
    [Fact]
    public void StartedLevelSpawnsItsEnemiesDownItsLanesAtTheLevelDataPace()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Level level = board.StartLevel(1);

            Assert.NotNull(level);
            Assert.True(LevelManager.Instance.LevelStarted);
            Assert.Equal(new[] { "RedHuggable" }, level.Enemies);
            Assert.Equal(5, GameObject.FindObjectsOfType(typeof(FortressTowerController)).Length);
            // Level 1 of campaign 1 awards the two towers it introduces.
            Assert.Equal(new[] { "Generator", "AttackTower" }, LevelManager.Instance.TowersAwardedOnComplete);

            // The level data's base spawn rate is one enemy every 6 s, after a first wait of as long.
            Player.RunFrames(50 * 13);
            EnemyBase[] enemies = LevelManager.Instance.Enemies.ToArray();
            Assert.Equal(2, enemies.Length);
            Assert.All(enemies, enemy => Assert.Equal(EnemyName.RedHuggable, enemy.EnemyName));
            Assert.All(enemies, enemy => Assert.True(enemy.transform.position.x < CampaignBoard.LaneStartX));
            Assert.All(enemies, enemy => Assert.Contains(enemy.transform.position.y, Enumerable.Range(1, CampaignBoard.Lanes).Select(lane => CampaignBoard.LaneY(lane))));
            // Each adds its threat of 2; the level's threat decay took 1 away at 10 s.
            Assert.Equal(3, EnemySpawner.Instance.CurrentThreat);
        }
    }
}
