/*
 * Runs the computer opponent in a multiplayer lane match. Start registers the first instance as
 * the singleton, spawns and registers the AI hero, and launches StartWhenReady. That coroutine
 * waits for the lanes, picks the tower prefabs the AI may use, and then sets AIReady. The endless
 * one-per-second random build loop starts only if IsFirstMultiplayerGame is false at that point.
 * Once AIReady is set, Update recomputes the highest-threat enemy each frame, and
 * TutorialBuildState uses it to choose lanes. Every placement path ends in BuildTowerAt, which
 * spawns the tower over the network through Photon.
 */
using SkyVuEngine.Core.Enums;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIPlayerController : MonoBehaviour
{
    private enum Placement
    {
        Back,
        BackMiddle,
        Middle,
        FrontMiddle,
        Front
    }

    [SerializeField]
    private Vector3 _heroPosition = new Vector3(-800, 320, 0.95f);
    /// <summary>
    /// Cap on how many distinct tower types the randomized selection in StartWhenReady may pick.
    /// </summary>
    private int _maxTowers = 4;
    private static AIPlayerController _instance;
    private HeroBase _hero;
    /// <summary>
    /// Decides which side's tiles BuildTowerAt accepts: 1 allows tiles whose name contains
    /// "Player1", and 2 allows "Player2" tiles.
    /// </summary>
    private int _myNumber = 1;
    /// <summary>
    /// Counts prefabs added by the randomized branch of StartWhenReady; PlaceTower and PlaceTowerAt
    /// draw indices from 0 up to this value, exclusive.
    /// </summary>
    private int _numberOfTowers;
    private List<GameObject> _towersToUse = new List<GameObject>();
    /// <summary>
    /// The prefab the next BuildTowerAt call spawns; the random pickers or the tutorial sequence
    /// set it just before each placement.
    /// </summary>
    private GameObject _towerPrefab;
    private bool[] _towersOnCooldown;
    /// <summary>
    /// Enemies considered by GetHighestThreatEnemy; the list is exposed through Enemies so other
    /// code can fill it.
    /// </summary>
    private List<EnemyBase> _enemies = new List<EnemyBase>();
    private EnemyBase _highestThreatEnemy;

    public List<EnemyBase> Enemies { get { return _enemies; } }

    public static AIPlayerController Instance { get { return _instance; } }

    public int MyNumber { get { return _myNumber; } set { _myNumber = value; } }

    public bool AIReady { get; private set; }

    public bool InTutorial { get; set; }

    public HeroBase Hero { get { return _hero; } }

    public bool IsFirstMultiplayerGame { get; set; }

    public void Start()
    {
        // Only the first AIPlayerController to start becomes Instance; later ones keep running but
        // are not reachable through the property.
        if (_instance == null)
        {
            _instance = this;
        }
        // Stays false until StartWhenReady has chosen towers, which keeps Update from scanning
        // enemies before setup.
        AIReady = false;
        IsFirstMultiplayerGame = (DataManager.Instance.Wins + DataManager.Instance.Losses) == 0 ? true : false;
        IsFirstMultiplayerGame = true;
        if (IsFirstMultiplayerGame)
        {
            TutorialManager.Instance.SetTutorial(Tutorial.QuickMatch);
            StartCoroutine(TutorialManager.Instance.NextTutorialState());
        }
        GameObject go = Instantiate(Resources.Load("Oliver"), _heroPosition, Quaternion.identity) as GameObject;
        _hero = go.GetComponent<HeroBase>();
        
        // Marks the spawned hero as the primary hero number 1 and publishes it as the opponent
        // hero for the multiplayer hero manager.
        _hero.Primary = true;
        _hero.HeroNumber = 1;
        MultiplayerHeroManager.OpponentHero = _hero;
        StartCoroutine(StartWhenReady());
    }

    private IEnumerator StartWhenReady()
    {
        // Polls once per frame because PlaceTower and the tutorial placements index
        // LaneManager.Instance.Player1Lanes directly.
        while (LaneManager.Instance == null || LaneManager.Instance.Player1Lanes == null)
        {
            yield return null;
        }

        List<TowerName> towersAvail = DataManager.Instance.GetUnlockedTowerNames();

        // With fewer unlocked towers than the cap, every unlocked non-siege tower is used and
        // _numberOfTowers is left unchanged.
        if (towersAvail.Count < _maxTowers)
        {
            foreach (TowerName towerName in towersAvail)
            {
                if (towerName != TowerName.SiegeTower)
                {
                    _towersToUse.Add(Resources.Load(towerName.ToString()) as GameObject);
                }            
            }
        }
        else
        {
            // Each unlocked tower has a 50% chance per pass, and duplicates are skipped. The loop
            // ends when _maxTowers distinct non-siege towers are chosen, or every distinct
            // non-siege tower if the unlocked set has fewer than _maxTowers of them.
            HashSet<TowerName> nonSiegeTowers = new HashSet<TowerName>(towersAvail);
            nonSiegeTowers.Remove(TowerName.SiegeTower);
            // Example: unlocked {A, B, SiegeTower, C} has four entries, so the else branch runs,
            // the set holds three non-siege towers, and the target is min(4, 3) = 3, which lets
            // the loop end.
            int towerTarget = Mathf.Min(_maxTowers, nonSiegeTowers.Count);
            while (_numberOfTowers < towerTarget)
            {
                foreach (TowerName towerName in towersAvail)
                {
                    int rand = Random.Range(0, 100);
                    if (towerName != TowerName.SiegeTower && rand < 50 && _numberOfTowers < _maxTowers)
                    {
                        bool buildTower = true;
                        foreach (GameObject go in _towersToUse)
                        {
                            // Compares against the tower name on each already chosen prefab's
                            // BaseTowerController to skip duplicates.
                            if(go.GetComponent<BaseTowerController>().GetTowerName() == towerName)
                            {
                                buildTower = false;
                            }
                        }
                        if (buildTower)
                        {
                            _towersToUse.Add(Resources.Load(towerName.ToString()) as GameObject);
                            _numberOfTowers++;
                        }
                    }
                }
            }
        }
        AIReady = true;
        if (!IsFirstMultiplayerGame)
        {
            StartCoroutine(BuildAllTheThings());
        }
    }

    public void Update()
    {
        if (AIReady)
        {
            // The threat scan stops once the game has ended, so _highestThreatEnemy keeps its last
            // value.
            if (!FortressGameManager.Instance.IsGameEnded)
            {
                GetHighestThreatEnemy();
            }
        }
    }

    private IEnumerator BuildAllTheThings()
    {
        // Makes one placement attempt per second and only ends when the coroutine is stopped or
        // the object is destroyed.
        while (true)
        {
            PlaceTower();
            yield return new WaitForSeconds(1);
        }
    }

    private void PlaceTower()
    {
        // In the first multiplayer game no random prefab is chosen, so whatever _towerPrefab was
        // last set is reused.
        if (!IsFirstMultiplayerGame)
        {
            int rand = Random.Range(0, _numberOfTowers);
            _towerPrefab = _towersToUse[rand];
        }
        // Random.Range with ints excludes the maximum, so lane is 0 to 4 and tile is 0 to 8;
        // Player1Lanes needs at least five lanes with nine tiles each. An occupied tile makes
        // BuildTowerAt skip the attempt unless the prefab is a Turtle.
        int lane = Random.Range(0, 5);
        int tile = Random.Range(0, 9);
        var laneToUse = LaneManager.Instance.Player1Lanes[lane];
        Tile point = laneToUse.Tiles[tile];
        BuildTowerAt(point.transform.position, point);
    }

    private void PlaceTowerAt(string laneName, Placement placement)
    {
        if (!IsFirstMultiplayerGame)
        {
            int rand = Random.Range(0, _numberOfTowers);
            _towerPrefab = _towersToUse[rand];
        }
        var lane = LaneManager.Instance.GetLaneByName(laneName);
        // Tiles are indexed 0 to 8 along the lane, and each placement prefers a small cluster of
        // tiles. For example, Middle with tiles 3 and 4 taken and tile 2 free builds on tile 2; if
        // tiles 2 and 5 are also taken, nothing is built.
        switch (placement)
        {
            case Placement.Back:
                // Back fills the first free tile among 0 to 3 and builds nothing if all four are
                // occupied.
                if (!lane.Tiles[0].HasTower)
                {
                    BuildTowerAt(lane.Tiles[0].transform.position, lane.Tiles[0]);
                }
                else if (!lane.Tiles[1].HasTower)
                {
                    BuildTowerAt(lane.Tiles[1].transform.position, lane.Tiles[1]);
                }
                else if (!lane.Tiles[2].HasTower)
                {
                    BuildTowerAt(lane.Tiles[2].transform.position, lane.Tiles[2]);
                }
                else if (!lane.Tiles[3].HasTower)
                {
                    BuildTowerAt(lane.Tiles[3].transform.position, lane.Tiles[3]);
                }
                break;
            case Placement.BackMiddle:
                // BackMiddle tries tile 3, then 2, and once both are occupied tries 4, then 1.
                if (lane.Tiles[2].HasTower && lane.Tiles[3].HasTower)
                {
                    if (!lane.Tiles[4].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[4].transform.position, lane.Tiles[4]);
                    }
                    else if (!lane.Tiles[1].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[1].transform.position, lane.Tiles[1]);
                    }
                }
                else if (lane.Tiles[3].HasTower)
                {
                    BuildTowerAt(lane.Tiles[2].transform.position, lane.Tiles[2]);
                }
                else
                {
                    BuildTowerAt(lane.Tiles[3].transform.position, lane.Tiles[3]);
                }
                break;
            case Placement.Middle:
                // Middle tries tile 3, then 4, and once both are occupied tries 2, then 5.
                if (lane.Tiles[3].HasTower && lane.Tiles[4].HasTower)
                {
                    if (!lane.Tiles[2].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[2].transform.position, lane.Tiles[2]);
                    }
                    else if (!lane.Tiles[5].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[5].transform.position, lane.Tiles[5]);
                    }
                }
                else if (lane.Tiles[3].HasTower)
                {
                    BuildTowerAt(lane.Tiles[4].transform.position, lane.Tiles[4]);
                }
                else
                {
                    BuildTowerAt(lane.Tiles[3].transform.position, lane.Tiles[3]);
                }
                break;
            case Placement.FrontMiddle:
                // FrontMiddle tries tile 4, then 5, and once both are occupied tries 3, then 6.
                if (lane.Tiles[4].HasTower && lane.Tiles[5].HasTower)
                {
                    if (!lane.Tiles[3].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[3].transform.position, lane.Tiles[3]);
                    }
                    else if (!lane.Tiles[6].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[6].transform.position, lane.Tiles[6]);
                    }
                }
                else if (lane.Tiles[4].HasTower)
                {
                    BuildTowerAt(lane.Tiles[5].transform.position, lane.Tiles[5]);
                }
                else
                {
                    BuildTowerAt(lane.Tiles[4].transform.position, lane.Tiles[4]);
                }
                break;
            case Placement.Front:
                // Front tries tile 7, then 8, and once both are occupied tries 6, then 5.
                if (lane.Tiles[7].HasTower && lane.Tiles[8].HasTower)
                {
                    if (!lane.Tiles[6].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[6].transform.position, lane.Tiles[6]);
                    }
                    else if (!lane.Tiles[5].HasTower)
                    {
                        BuildTowerAt(lane.Tiles[5].transform.position, lane.Tiles[5]);
                    }
                }
                else if (lane.Tiles[7].HasTower)
                {
                    BuildTowerAt(lane.Tiles[8].transform.position, lane.Tiles[8]);
                }
                else
                {
                    BuildTowerAt(lane.Tiles[7].transform.position, lane.Tiles[7]);
                }
                break;
        }
    }

    public IEnumerator TutorialBuildState()
        {
        // Waits until the tutorial has assigned its target enemy, whose lane decides where the
        // first generator goes.
        while(TutorialManager.Instance.Huggable == null)
        {
            yield return null;
        }
        _towerPrefab = Resources.Load(TowerName.Generator.ToString()) as GameObject;
        PlaceTowerAt(TutorialManager.Instance.Huggable.GetComponent<EnemyBase>().Lane.name, Placement.FrontMiddle);
        yield return new WaitForSeconds(5);
        if (_highestThreatEnemy != null)
        {
            // The lane name is captured before the three-second wait, so the melee tower still
            // goes to the same lane even if the enemy dies meanwhile.
            string threatLaneName = _highestThreatEnemy.Lane.name;
            _towerPrefab = Resources.Load(TowerName.AttackTower.ToString()) as GameObject;
            PlaceTowerAt(threatLaneName, Placement.Back);
            yield return new WaitForSeconds(3);
            _towerPrefab = Resources.Load(TowerName.MeleeTower.ToString()) as GameObject;
            PlaceTowerAt(threatLaneName, Placement.FrontMiddle);
        }
        else
        {
            // With no threatening enemy, fixed lanes at index 2 and 4 of Player1Lanes are used
            // instead.
            _towerPrefab = Resources.Load(TowerName.AttackTower.ToString()) as GameObject;
            PlaceTowerAt(LaneManager.Instance.Player1Lanes[2].name, Placement.Back);
            yield return new WaitForSeconds(3);
            _towerPrefab = Resources.Load(TowerName.MeleeTower.ToString()) as GameObject;
            PlaceTowerAt(LaneManager.Instance.Player1Lanes[4].name, Placement.FrontMiddle);
        }    
       
    }

    private void BuildTowerAt(Vector3 point, Tile tile)
    {
        if (_towerPrefab != null)
        {
            // An occupied tile is allowed only when the prefab is tagged "Turtle".
            if (!tile.HasTower || _towerPrefab.tag == "Turtle")
            {
                if ((tile.name.Contains("Player1") && _myNumber == 1) || (tile.name.Contains("Player2") && _myNumber == 2))
                {
                    BaseTowerController script = _towerPrefab.GetComponent<BaseTowerController>();
                    Tower tower;
                    TowerInfo.Instance.GetTower(script.GetTowerName().ToString(), out tower);
  
                    float rotation = 0f;
                    if (tile.name.Contains("Player2"))
                    {
                        // Towers on the Player2 side are turned 180 degrees about the Y axis.
                        rotation = 180f;
                    }                   

                    // Instantiation data: a name built from the prefab name, Time.time and the
                    // tile name; the tile name; the enemy side label for the tile's side; a time
                    // half a second ahead on the Photon clock; and the saved upgrade data for this
                    // tower type.
                    object[] gameObjectParams =
                    {
                        _towerPrefab.name + Time.time + "(" + tile.name + ")",
                        tile.name,
                        tile.name.Contains("Player1") ? "EnemyLeft" : "EnemyRight",
                        PhotonNetwork.time + 0.5,
                        DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum].ToArray()
                    };

                    // Z is forced to -1 regardless of the tile's depth.
                    PhotonNetwork.Instantiate(_towerPrefab.name, new Vector3(point.x, point.y, -1f), Quaternion.Euler(0, rotation, 0), 0, gameObjectParams);
                }
            }
        }
    }
    /// <summary>
    /// Ranks enemies that are not null, not grabbed and not dead; the result is null when none
    /// qualify. An attacking enemy always beats a non-attacking one. Among attackers the higher
    /// SpawnData.Threat wins, and ties keep the earlier one. Among non-attackers the one furthest
    /// along its direction wins: smaller x when travelling left, larger x otherwise. The
    /// candidate's own direction is used for that comparison.
    /// </summary>
    private void GetHighestThreatEnemy()
    {
        _highestThreatEnemy = null;
        foreach (EnemyBase enemy in _enemies)
        {
            if (enemy != null && enemy.IsGrabbed == false && !enemy.IsDead)
            {
                if (_highestThreatEnemy == null)
                {
                    // The first valid enemy is compared with itself below, which leaves it
                    // selected.
                    _highestThreatEnemy = enemy;
                }

                if (_highestThreatEnemy.IsAttacking && enemy.IsAttacking)
                {
                    if (enemy.SpawnData.Threat > _highestThreatEnemy.SpawnData.Threat)
                    {
                        _highestThreatEnemy = enemy;
                    }
                }
                else if (enemy.IsAttacking)
                {
                    _highestThreatEnemy = enemy;
                }
                else if (!_highestThreatEnemy.IsAttacking)
                {
                    if ((enemy.IsTravelingLeft && enemy.transform.position.x < _highestThreatEnemy.transform.position.x) ||
                        (!enemy.IsTravelingLeft && enemy.transform.position.x > _highestThreatEnemy.transform.position.x))
                    {
                        _highestThreatEnemy = enemy;
                    }
                }
            }
        }
    }
}
