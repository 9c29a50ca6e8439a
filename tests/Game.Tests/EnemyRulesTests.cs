/*
 * Tests an enemy's life on a campaign lane by driving the engine one frame at a time.
 * StartLevelScene sets the game up as a campaign, creates the level manager and builds one lane.
 * Spawn puts a prefab enemy on that lane and runs one frame. Walk turns seconds into frames, 50 to
 * a second, and measures how far the enemy moved left. Each test then acts on an enemy, a tower or
 * the level manager directly, and reads health, position, flags, kills and joules back after a
 * counted number of frames.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The rules an enemy lives by on a lane: health and death, damage over time, slows, stuns,
/// knockback; the joules of the level; what a projectile may hit.
/// </summary>
public class EnemyRulesTests : FrameLoopTest
{
    /// <summary>
    /// A campaign level's managers and level manager, and a lane from x 900 to x 0 at y 500.
    /// </summary>
    static Lane StartLevelScene(CampaignBoard board)
    {
        // The type and mode are set before the level manager prefab is instantiated, so both are
        // already in place when it is created.
        FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Campaign;
        FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Campaign;
        Object.Instantiate(Resources.Load("Campaign1/LevelManager1"));
        Lane lane = new GameObject("Lane1").AddComponent<Lane>();
        // Inspector.Set fills the lane's private serialized fields as a scene would; both ends sit
        // at y 500, the height every spawned enemy and wall is placed at.
        Inspector.Set(lane, "_number", 1);
        Inspector.Set(lane, "_beginning", new Vector3(CampaignBoard.LaneStartX, 500f, 0f));
        Inspector.Set(lane, "_end", new Vector3(CampaignBoard.LaneEndX, 500f, 0f));
        return lane;
    }

    /// <summary>
    /// This counter is static and never reset, so names keep counting up across tests, and the
    /// suffix alone keeps two spawns of one prefab apart.
    /// </summary>
    static int _spawned;

    static EnemyBase Spawn(string prefab, Lane lane, float x)
    {
        GameObject enemy = Object.Instantiate(Resources.Load(prefab), new Vector3(x, 500f, 0f), Quaternion.identity) as GameObject;
        // Spawn points give each enemy a name of its own.
        enemy.name = prefab + _spawned++;
        EnemyBase enemyBase = enemy.GetComponent<EnemyBase>();
        // The lane is set before any frame runs, so the enemy's first update already has it.
        enemyBase.Lane = lane;
        // One frame lets the new enemy start before the test acts on it; a step taken in this
        // frame is not counted by a later Walk.
        Player.RunFrame();
        return enemyBase;
    }

    /// <summary>Runs whole seconds (50 frames each) and gives how far the enemy walked left.</summary>
    static float Walk(EnemyBase enemy, float seconds)
    {
        float start = enemy.transform.position.x;
        // The frame count is truncated: 0.5 s gives 25 frames and 0.9 s gives 45.
        Player.RunFrames((int)(seconds * 50));
        // Lanes run from high x to low, so a positive result is distance walked toward the end; 40
        // per second is the free pace these tests expect.
        return start - enemy.transform.position.x;
    }

    [Fact]
    public void DamageKillsAtZeroHealthOnceAndTheKillPaysOnceBeforeTheBodyGoes()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            EnemyBase huggable = Spawn("RedHuggable", lane, 800f);

            huggable.ApplyDamage(4f);
            // The enemy starts at 10 health, so 4 damage leaves 6.
            Assert.Equal(6f, huggable.CurrentHealth);
            Assert.False(huggable.IsDead);

            huggable.ApplyDamage(6f);
            Assert.True(huggable.IsDead);
            Assert.False(huggable.CanBeAttacked);
            // The economy starts at 100, so reaching 115 means this kill pays 15.
            Assert.Equal(1, LevelManager.Instance.Kills);
            Assert.Equal(115, LevelManager.Instance.Economy);

            // A second killing blow on the body counts and pays nothing.
            huggable.Burn();
            huggable.ApplyDamage(5f);
            Assert.Equal(1, LevelManager.Instance.Kills);
            Assert.Equal(115, LevelManager.Instance.Economy);

            // The dead body neither moves nor leaves the list during Walk's 25 frames; after 30
            // more, 55 frames in all, it has been destroyed and delisted.
            Assert.Equal(0f, Walk(huggable, 0.5f));
            Assert.Contains(huggable, LevelManager.Instance.Enemies);
            Player.RunFrames(30);
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(huggable == null);
            Assert.Empty(LevelManager.Instance.Enemies);
        }
    }

    [Fact]
    public void DamageOverTimeFallsInEqualTicks()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            EnemyBase huggable = Spawn("PinkHuggable", lane, 800f);

            // 8 over 2 s in 4 ticks: 2 every half second.
            huggable.ApplyDamageOverTime(8f, 2f, 4);
            // The pink enemy starts at 15, and the first tick falls at frame 25: 24 frames show no
            // tick yet, 26 frames show one tick of 2.
            Player.RunFrames(24);
            Assert.Equal(15f, huggable.CurrentHealth);
            Player.RunFrames(2);
            Assert.Equal(13f, huggable.CurrentHealth);
            // At 101 frames, just past 2 s, all four ticks have landed: 15 − 4 × 2 = 7; the next
            // 50 frames add no fifth.
            Player.RunFrames(75);
            Assert.Equal(7f, huggable.CurrentHealth);
            Player.RunFrames(50);
            Assert.Equal(7f, huggable.CurrentHealth);
        }
    }

    [Fact]
    public void SlowsStunsAndKnockbackHoldTheEnemyBackForTheirTime()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            EnemyBase huggable = Spawn("PinkHuggable", lane, 800f);
            Assert.Equal(40f, Walk(huggable, 1f), 1);

            // A slow to half for 2 s; a weaker one meanwhile changes nothing, a stronger one rules.
            huggable.OnSlowProjectile(0.5f, 2f, 1f);
            // The slow's third argument is dealt as damage: 15 less 1 leaves 14.
            Assert.Equal(14f, huggable.CurrentHealth);
            Assert.Equal(20f, Walk(huggable, 1f), 1);
            huggable.OnSlowProjectile(0.75f, 1f, 0f);
            // Half a second of walking, doubled, gives the rate per second; 0.75 is weaker than
            // 0.5, so the rate stays at 20.
            Assert.Equal(20f, Walk(huggable, 0.5f) * 2, 1);
            huggable.OnSlowProjectile(0.25f, 0.5f, 0f);
            // 0.25 is stronger, so the rate drops to 10; it and the first slow both end at the 2 s
            // mark (1 + 0.5 + 0.5 s).
            Assert.Equal(10f, Walk(huggable, 0.5f) * 2, 1);
            Player.RunFrames(2);
            Assert.Equal(40f, Walk(huggable, 1f), 1);

            // Stuns do not add up: the longest time left wins.
            Assert.True(huggable.Stun(huggable.gameObject, 1f));
            huggable.Stun(huggable.gameObject, 0.5f);
            Assert.True(huggable.IsStunned);
            // Forty-five frames inside the 1 s stun move it not at all; the next 6 frames take it
            // to 51, past the stun's 50.
            Assert.Equal(0f, Walk(huggable, 0.9f));
            Player.RunFrames(6);
            Assert.False(huggable.IsStunned);
            Assert.Equal(40f, Walk(huggable, 1f), 1);

            // Knockback sends it back up its lane, never past the lane's beginning.
            float x = huggable.transform.position.x;
            huggable.KnockBack(50f);
            Assert.Equal(x + 50f, huggable.transform.position.x, 1);
            huggable.KnockBack(500f);
            // A 500 push would carry it beyond LaneStartX, so x stops exactly at the lane's
            // beginning.
            Assert.Equal(CampaignBoard.LaneStartX, huggable.transform.position.x);
        }
    }

    [Fact]
    public void ProjectileHitsOnlyItsEnemyLayerAndIsSpentOnTheFirstHit()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            EnemyBase other = Spawn("RedHuggable", lane, 400f);
            // Only this enemy leaves the prefab's own layer; the other two keep it.
            other.gameObject.layer = LayerMask.NameToLayer("EnemyRight");
            EnemyBase first = Spawn("RedHuggable", lane, 600f);
            EnemyBase second = Spawn("RedHuggable", lane, 640f);
            // Ten-second stuns hold all three enemies still for the one second the shot flies.
            other.Stun(other.gameObject, 10f);
            first.Stun(first.gameObject, 10f);
            second.Stun(second.gameObject, 10f);

            GameObject projectile = Object.Instantiate(Resources.Load("BasicProjectile"), new Vector3(300f, 500f, 0f), Quaternion.identity) as GameObject;
            ProjectileController shot = projectile.GetComponent<ProjectileController>();
            shot.AmountOfDamage = 3f;
            shot.XRange = 600f;
            shot.EnemyLayer = "EnemyLeft";
            Player.RunFrames(50);

            // The enemy at 400 is on EnemyRight and is passed by; the one at 600 takes the 3
            // damage, and the shot is destroyed there, so the one at 640 is untouched.
            Assert.Equal(10f, other.CurrentHealth);
            Assert.Equal(7f, first.CurrentHealth);
            Assert.Equal(10f, second.CurrentHealth);
            Assert.True(projectile == null);
        }
    }

    [Fact]
    public void EconomyNeverGoesBelowZeroAndIncomeIsPaidEachIntervalOfPlay()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            StartLevelScene(board);
            LevelManager level = LevelManager.Instance;

            level.DecreaseEconomy(30);
            Assert.Equal(70, level.Economy);
            // From 70, taking 500 stops at zero.
            level.DecreaseEconomy(500);
            Assert.Equal(0, level.Economy);

            // 5 joules every 5 s of play, and none while the match is not on.
            level.IncreaseIncomeRate(5);
            Player.RunFrames(50 * 6);
            Assert.Equal(0, level.Economy);
            FortressGameManager.Instance.IsStarted = true;
            // Eleven seconds of play hold two 5-second intervals: 2 × 5 = 10.
            Player.RunFrames(50 * 11);
            Assert.Equal(10, level.Economy);
            FortressGameManager.Instance.IsGameEnded = true;
            Player.RunFrames(50 * 6);
            Assert.Equal(10, level.Economy);
        }
    }

    /// <summary>A plain tower (a wall) standing in the lane at x.</summary>
    static BaseTowerController Wall(string name, float x)
    {
        // The tower prefab is built in code on the Tower layer with 20 maximum health; only the
        // clone placed at x is returned.
        GameObject wall = Player.CreatePrefab(name);
        wall.layer = LayerMask.NameToLayer("Tower");
        wall.AddComponent<BoxCollider>().size = new Vector3(40f, 60f, 10f);
        BaseTowerController tower = wall.AddComponent<BaseTowerController>();
        Inspector.Set(tower, "_maxHealth", 20f);
        GameObject placed = Object.Instantiate(wall, new Vector3(x, 500f, 0f), Quaternion.identity) as GameObject;
        placed.name = name;
        return placed.GetComponent<BaseTowerController>();
    }

    [Fact]
    public void VaultingEnemyJumpsTheFirstTowerInItsWayAndFightsTheNext()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            BaseTowerController first = Wall("FirstWall", 600f);
            BaseTowerController second = Wall("SecondWall", 300f);
            // The vaulter is built and registered as a prefab, so Spawn loads it like any other.
            GameObject vaulterPrefab = Player.CreatePrefab("Vaulter");
            vaulterPrefab.layer = LayerMask.NameToLayer("EnemyLeft");
            vaulterPrefab.AddComponent<BoxCollider>().size = new Vector3(30f, 40f, 10f);
            EnemyTowerVault vaulterTemplate = vaulterPrefab.AddComponent<EnemyTowerVault>();
            Inspector.Set(vaulterTemplate, "_speed", 40f);
            Inspector.Set(vaulterTemplate, "_damage", 2f);
            Player.Register("Vaulter", vaulterPrefab);
            EnemyBase vaulter = Spawn("Vaulter", lane, 700f);

            // In reach of the first wall (70 ahead) after about 0.3 s; over it within the 1 s vault.
            Player.RunFrames(50 * 2);
            Assert.True(vaulter.transform.position.x < 580f);
            Assert.False(vaulter.IsAttacking);
            Assert.True(vaulter.CanBeAttacked);

            // On to the second wall, which it fights.
            Player.RunFrames(50 * 8);
            Assert.True(vaulter.IsAttacking);
            // The first wall keeps its full 20, so the vault passed it without a blow, while the
            // second has lost health.
            Assert.Equal(20f, first.Health);
            Assert.True(second.Health < 20f);
        }
    }

    [Fact]
    public void FreezeConsumableStopsTheEnemiesForItsTimeAndUsesOneUp()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            Lane lane = StartLevelScene(board);
            EnemyBase huggable = Spawn("RedHuggable", lane, 800f);
            DataManager.Instance.ConsumableFreeze = 2;
            GameObject buttonObject = new GameObject("FreezeButton");
            Consumable freeze = buttonObject.AddComponent<Consumable>();
            Inspector.Set(freeze, "_type", ConsumableType.FreezeEnemies);
            Inspector.Set(freeze, "_duration", 3f);
            GUIConsumableButton button = buttonObject.AddComponent<GUIConsumableButton>();
            Inspector.Set(button, "_consumable", freeze);

            button.UseConsumable();

            Assert.Equal(1, DataManager.Instance.ConsumableFreeze);
            // 145 frames inside the 3 s freeze move it not at all; 6 more frames take it past 150,
            // and it walks its full 40 per second.
            Assert.Equal(0f, Walk(huggable, 2.9f));
            Player.RunFrames(6);
            Assert.Equal(40f, Walk(huggable, 1f), 1);
        }
    }
}
