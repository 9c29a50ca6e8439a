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

    [Fact]
    public void EnemyBreaksTheFortressInItsLaneThenItsEndZoneLosesTheLevel()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            board.StartLevel(1);
            FortressTowerController[] fortresses = GameObject.FindObjectsOfType(typeof(FortressTowerController)).Cast<FortressTowerController>().ToArray();

            // The first huggable comes out at 6 s and walks at 40 a second to within 70 of its
            // fortress (whose wall is 30 in front of x 100): hits start at about 23 s.
            Player.RunFrames(50 * 26);
            EnemyBase attacker = LevelManager.Instance.Enemies.First();
            FortressTowerController lanesFortress = fortresses.Single(f => f.transform.position.y == attacker.transform.position.y);
            Assert.True(attacker.IsAttacking);
            Assert.InRange(attacker.transform.position.x, 190f, 200f);
            Assert.InRange(lanesFortress.Health, 1f, 18f);
            Assert.All(fortresses.Where(f => f != lanesFortress), f => Assert.Equal(20f, f.Health));

            for (int i = 0; i < 50 * 30 && !LevelManager.Instance.GameOver; i++)
            {
                Player.RunFrame();
            }

            Assert.True(lanesFortress == null);
            Assert.Equal(1, LevelManager.Instance.TowersDestroyed);
            Assert.True(LevelManager.Instance.GameOver);
            Assert.False(LevelManager.Instance.GameWon);
            Assert.True(FortressGameManager.Instance.IsGameEnded);
            Player.RunFrames(2);
            Assert.NotNull(GameObject.FindObjectOfType(typeof(GameOverMenuController)));
            Assert.Equal(0f, Time.timeScale);
        }
    }

    [Fact]
    public void AttackTowersShotKillsTheEnemyInItsLaneAndTheKillPaysJoules()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            board.StartLevel(1);
            for (int lane = 1; lane <= CampaignBoard.Lanes; lane++)
            {
                board.PlaceTower("AttackTower", lane, 0);
            }
            Assert.Equal(100, LevelManager.Instance.Economy);

            // The first huggable (10 health, bounty 15) comes out at 6 s; two 5-damage shots kill it.
            EnemyBase huggable = null;
            for (int i = 0; i < 50 * 20 && (huggable == null || !huggable.IsDead); i++)
            {
                Player.RunFrame();
                if (huggable == null)
                {
                    huggable = LevelManager.Instance.Enemies.FirstOrDefault();
                }
            }

            Assert.True(huggable.IsDead);
            Assert.True(huggable.transform.position.x > 500f);
            Assert.Equal(1, LevelManager.Instance.Kills);
            Assert.Equal(115, LevelManager.Instance.Economy);
            Player.RunFrames(60);
            Assert.True(huggable == null);
            Assert.DoesNotContain(huggable, LevelManager.Instance.Enemies);
        }
    }

    [Fact]
    public void LevelIsWonOnceItsWavesAreOverAndItsEnemiesDeadWithItsStarsSavedAndTheAfterActionMenuOpen()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Level level = board.StartLevel(1);
            for (int lane = 1; lane <= CampaignBoard.Lanes; lane++)
            {
                board.PlaceTower("AttackTower", lane, 0);
                board.PlaceTower("AttackTower", lane, 1);
            }

            // Level 1's three waves: 30 s + 15 s, 29 s + 17 s, 28 s + 19 s.
            for (int i = 0; i < 50 * 200 && !LevelManager.Instance.GameWon && !LevelManager.Instance.GameOver; i++)
            {
                Player.RunFrame();
            }

            Assert.True(LevelManager.Instance.GameWon);
            Assert.True(level.WavesEnded);
            Assert.InRange(LevelManager.Instance.LevelEndTime - LevelManager.Instance.LevelStartTime, 138f, 160f);
            Assert.All(LevelManager.Instance.Enemies, enemy => Assert.True(enemy.IsDead));
            Assert.True(LevelManager.Instance.Kills > 0);
            Player.RunFrames(3);
            // No tower lost: three stars, saved.
            Assert.Equal(3, DataManager.Instance.LevelProgress[0]);
            Assert.True(LevelManager.Instance.AfterActionMenuLoaded);
            AfterActionMenuController menu = GameObject.FindObjectOfType(typeof(AfterActionMenuController)) as AfterActionMenuController;
            Assert.True(menu.FirstTimeCompletion);
        }
    }

    [Fact]
    public void GeneratorHugsTheHuggableInItsLaneAndItsCoinsPayJoulesUntilTheHuggableIsSpent()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            board.StartLevel(1);
            GeneratorTowerController[] generators = Enumerable.Range(1, CampaignBoard.Lanes)
                .Select(lane => board.PlaceTower("Generator", lane, 0).GetComponent<GeneratorTowerController>()).ToArray();

            // The first huggable comes out at 6 s and is within the generator's reach at about 20 s.
            EnemyBase huggable = null;
            for (int i = 0; i < 50 * 25 && (huggable == null || !huggable.IsGrabbed); i++)
            {
                Player.RunFrame();
                if (huggable == null)
                {
                    huggable = LevelManager.Instance.Enemies.FirstOrDefault();
                }
            }
            Assert.True(huggable.IsGrabbed);
            Assert.Single(generators, g => g.HuggedHuggable == huggable.gameObject);
            float x = huggable.transform.position.x;

            // A coin (and a quarter of its 10 health) a second: four coins, then it is spent.
            Player.RunFrames(50 * 7);
            Assert.Equal(x, huggable.transform.position.x);
            Assert.True(huggable.IsDead);
            Assert.Equal(100 + 4 * 10 + 15, LevelManager.Instance.Economy);
            Assert.Equal(1, LevelManager.Instance.Kills);
            Assert.True(huggable == null);
        }
    }
}
