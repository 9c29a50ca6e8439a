/*
 * Runs a two-step upgrade tree for the enemies offered in the GUI. Start spawns the starting enemy
 * button. Each paid speed or power upgrade then spawns two more enemy buttons from Resources,
 * choosing names by the current tree position, and the second upgrade finishes the tree. Until
 * then, Update enables or disables both upgrade buttons by comparing LevelManager economy with the
 * current upgrade cost. UpdateEnemyCosts recomputes the cost of every spawned button from its base
 * cost, applying the RPCManager scale in multiplayer games. Each upgrade also plays a bulb chase,
 * followed by a glow fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkyVuEngine.Core.Enums;

public class JoulesBoxEnemyMultController : MonoBehaviour
{
    [SerializeField] private float _enemyBoxScale;
    /// <summary>
    /// Index 0 holds the start enemy, indexes 1 and 2 the first-upgrade enemies, and indexes 3 and
    /// 4 the second-upgrade enemies, so at least five entries are needed.
    /// </summary>
    [SerializeField] private Vector3[] _enemyBoxPositions;

    [SerializeField] private TextMesh _speedText;
    [SerializeField] private TextMesh _speedTextShadow;
    [SerializeField] private TextMesh _healthText;
    [SerializeField] private TextMesh _healthTextShadow;
    [SerializeField] private TextMesh _upgradeCostHealth;
    [SerializeField] private TextMesh _upgradeCostHealthShadow;
    [SerializeField] private TextMesh _upgradeCostSpeed;
    [SerializeField] private TextMesh _upgradeCostSpeedShadow;

    [SerializeField] private GUIButton _speedButton;
    [SerializeField] private GUIButton _healthButton;

    [SerializeField] private tk2dSprite _jouleGlowSprite;

    [SerializeField] private Renderer[] _lightBulbRenderers;

    [SerializeField] private int _level1UpgradeCost;
    [SerializeField] private int _level2UpgradeCost;

    [SerializeField] private string _startEnemyName;

    /// <summary>
    /// Each name array needs at least two Resources prefab names, and each prefab needs a
    /// GUIEnemyButton component.
    /// </summary>
    [SerializeField] private string[] _speedEnemyNames;
    [SerializeField] private string[] _speedSpeedEnemyNames;
    [SerializeField] private string[] _speedHPEnemyNames;
    [SerializeField] private string[] _hpEnemyNames;
    [SerializeField] private string[] _hpSpeedEnemyNames;
    [SerializeField] private string[] _hpHPEnemyNames;

    /// <summary>
    /// Holds every spawned enemy button in spawn order; UpdateEnemyCosts walks this list.
    /// </summary>
    private List<GUIEnemyButton> _enemyGUIButtonControllers = new List<GUIEnemyButton>();

    private TechTreePosition _currentPosition;
    /// <summary>
    /// Price of the next upgrade: the level 1 cost at the start, and the level 2 cost after the
    /// first upgrade.
    /// </summary>
    private int _neededEconomyToUpgrade;
    /// <summary>
    /// Set after the second upgrade, which stops Update from toggling the upgrade buttons.
    /// </summary>
    private bool _isFullyUpgraded;

    public static JoulesBoxEnemyMultController Instance { get; private set; }
    
    void Awake()
    {
        // If several instances exist, the last one to run Awake becomes Instance.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _currentPosition = TechTreePosition.Start;
        _neededEconomyToUpgrade = _level1UpgradeCost;
        _isFullyUpgraded = false;

        // Resources.Load returns null for an unknown name, so the name must match a prefab in a
        // Resources folder.
        GameObject startItem = Instantiate(Resources.Load(_startEnemyName)) as GameObject;
        startItem.transform.parent = transform;
        startItem.transform.localScale = new Vector3(_enemyBoxScale, _enemyBoxScale, 1f);
        startItem.transform.localPosition = _enemyBoxPositions[0];

        GUIEnemyButton startButton = startItem.GetComponent<GUIEnemyButton>();
        // The unscaled cost is kept as BaseCost, so every later rescale starts from the original
        // value instead of compounding.
        startButton.Cost = EnemyInfo.Instance.GetEnemyCost(startButton.EnemyName);
        startButton.BaseCost = startButton.Cost;
        _enemyGUIButtonControllers.Add(startButton);

        UpdateEnemyCosts();
        
        _speedText.text = "Speed";
        _healthText.text = "Power";

        _speedTextShadow.text = "Speed";
        _healthTextShadow.text = "Power";


        // Concatenating with "" converts the int cost to text.
        _upgradeCostHealth.text = "" + _level1UpgradeCost;
        _upgradeCostHealthShadow.text = "" + _level1UpgradeCost;
        _upgradeCostSpeed.text = "" + _level1UpgradeCost;
        _upgradeCostSpeedShadow.text = "" + _level1UpgradeCost;
    }

    public void JouleGlow()
    {
        // Stopping by the string name ends a run already in progress, so each call restarts the
        // fade from full opacity.
        StopCoroutine("JouleGlowRoutine");
        StartCoroutine("JouleGlowRoutine");
    }

    IEnumerator JouleGlowRoutine()
    {
        Color color = new Color(1f, 1f, 1f, 1f);
        _jouleGlowSprite.color = color;
        float alpha = 1f;

        // Each pass waits 0.1 s, applies the current alpha and then lowers it by 0.1, so the
        // sprite fades from 1 toward 0 over roughly one second.
        while (alpha > 0f)
        {
            yield return new WaitForSeconds(0.1f);
            color.a = alpha;
            _jouleGlowSprite.color = color;
            alpha -= 0.1f;
        }

        yield return null;
    }

    void Update()
    {
        if (!_isFullyUpgraded)
        {
            // Only the speed button's state is checked, because the two buttons are always enabled
            // and disabled together.
            if (_speedButton.isDisabled())
            {
                if (LevelManager.Instance.Economy >= _neededEconomyToUpgrade)
                {
                    _speedButton.enable();
                    _healthButton.enable();
                }
            }
            else
            {
                if (LevelManager.Instance.Economy < _neededEconomyToUpgrade)
                {
                    _speedButton.disable();
                    _healthButton.disable();
                }
            }
        }
    }
    
    /// <summary>
    /// Payment is taken before the tree position is checked. Start leads to Speed with the level 1
    /// speed enemies, Speed leads to SpeedSpeed, and HP leads to SpeedHP.
    /// </summary>
    public void SpeedUpgradeSelected()
    {
        LevelManager.Instance.DecreaseEconomy(_neededEconomyToUpgrade);
        LightUp();

        switch (_currentPosition)
        {
            case TechTreePosition.Start:
                LoadLevel1Enemies(_speedEnemyNames);
                _currentPosition = TechTreePosition.Speed;
                break;
            
            case TechTreePosition.Speed:

                LoadLevel2Enemies(_speedSpeedEnemyNames);
                _currentPosition = TechTreePosition.SpeedSpeed;
                break;

            case TechTreePosition.HP:

                // After a power upgrade, a speed upgrade also lands on SpeedHP, but it loads the
                // hp-speed names.
                LoadLevel2Enemies(_hpSpeedEnemyNames);
                _currentPosition = TechTreePosition.SpeedHP;
                break;

            default:
                break;

        }
    }

    /// <summary>
    /// Start leads to HP, Speed leads to SpeedHP with the speed-hp names, and HP leads to HPHP.
    /// </summary>
    public void HealthUpgradeSelected()
    {
        LevelManager.Instance.DecreaseEconomy(_neededEconomyToUpgrade);
        LightUp();

        switch (_currentPosition)
        {
            case TechTreePosition.Start:
                LoadLevel1Enemies(_hpEnemyNames);
                _currentPosition = TechTreePosition.HP;
                break;
            
            case TechTreePosition.Speed:
                
                LoadLevel2Enemies(_speedHPEnemyNames);
                _currentPosition = TechTreePosition.SpeedHP;
                break;

            case TechTreePosition.HP:
                LoadLevel2Enemies(_hpHPEnemyNames);
                _currentPosition = TechTreePosition.HPHP;
                break;

            default:
                break;

        }
    }

    public void LightUp()
    {
        StopCoroutine("LightBulbRoutine");
        StartCoroutine("LightBulbRoutine");
    }

    /// <summary>
    /// Lights the bulbs in pairs (0 and 1, then 2 and 3, then 4 and 5), holding each pair for 0.15
    /// s. All bulbs go dark after one more 0.15 s, and then the glow fade starts. With six bulbs
    /// the chase lasts 0.6 s; shorter arrays skip the missing steps.
    /// </summary>
    IEnumerator LightBulbRoutine()
    {
        float waitInterval = 0.15f;
        foreach (Renderer renderer in _lightBulbRenderers)
        {
            renderer.enabled = false;
        }

        // The length checks let the array hold fewer than six bulbs without an index error.
        if (_lightBulbRenderers.Length > 0)
        {
            _lightBulbRenderers[0].enabled = true;
        }

        if (_lightBulbRenderers.Length > 1)
        {
            _lightBulbRenderers[1].enabled = true;
            yield return new WaitForSeconds(waitInterval);
        }

        if (_lightBulbRenderers.Length > 2)
        {
            _lightBulbRenderers[0].enabled = false;
            _lightBulbRenderers[1].enabled = false;
            _lightBulbRenderers[2].enabled = true;
        }

        if (_lightBulbRenderers.Length > 3)
        {
            _lightBulbRenderers[3].enabled = true;
            yield return new WaitForSeconds(waitInterval);
        }

        if (_lightBulbRenderers.Length > 4)
        {
            _lightBulbRenderers[2].enabled = false;
            _lightBulbRenderers[3].enabled = false;
            _lightBulbRenderers[4].enabled = true;
        }

        if (_lightBulbRenderers.Length > 5)
        {
            _lightBulbRenderers[5].enabled = true;
            yield return new WaitForSeconds(waitInterval);
        }

        // Keeps the last pair lit for one extra interval before clearing.
        yield return new WaitForSeconds(waitInterval);

        foreach (Renderer renderer in _lightBulbRenderers)
        {
            renderer.enabled = false;
        }

        JouleGlow();
    }

    /// <summary>
    /// Places the two new enemies at positions 1 and 2, then shows and charges the level 2 cost for
    /// the next upgrade.
    /// </summary>
    private void LoadLevel1Enemies(string[] enemyNames)
    {
        GameObject item1 = Instantiate(Resources.Load(enemyNames[0])) as GameObject;
        item1.transform.parent = transform;
        item1.transform.localScale = new Vector3(_enemyBoxScale, _enemyBoxScale, 1f);
        item1.transform.localPosition = _enemyBoxPositions[1];
        GUIEnemyButton shotgunnerButton = item1.GetComponent<GUIEnemyButton>();
        shotgunnerButton.Cost = EnemyInfo.Instance.GetEnemyCost(shotgunnerButton.EnemyName);
        shotgunnerButton.BaseCost = shotgunnerButton.Cost;
        _enemyGUIButtonControllers.Add(shotgunnerButton);

        GameObject item2 = Instantiate(Resources.Load(enemyNames[1])) as GameObject;
        item2.transform.parent = transform;
        item2.transform.localScale = new Vector3(_enemyBoxScale, _enemyBoxScale, 1f);
        item2.transform.localPosition = _enemyBoxPositions[2];
        GUIEnemyButton brawlerButton = item2.GetComponent<GUIEnemyButton>();
        brawlerButton.Cost = EnemyInfo.Instance.GetEnemyCost(brawlerButton.EnemyName);
        brawlerButton.BaseCost = brawlerButton.Cost;
        _enemyGUIButtonControllers.Add(brawlerButton);

        UpdateEnemyCosts();

        _speedText.text = "Speed";
        _healthText.text = "Power";

        _speedTextShadow.text = "Speed";
        _healthTextShadow.text = "Power";
        
        
        _upgradeCostHealth.text = "" + _level2UpgradeCost;
        _upgradeCostHealthShadow.text = "" + _level2UpgradeCost;
        _upgradeCostSpeed.text = "" + _level2UpgradeCost;
        _upgradeCostSpeedShadow.text = "" + _level2UpgradeCost;

        _neededEconomyToUpgrade = _level2UpgradeCost;
    }

    /// <summary>
    /// Places the two final enemies at positions 3 and 4. The upgrade buttons are then disabled for
    /// good, because _isFullyUpgraded stops Update from turning them back on.
    /// </summary>
    private void LoadLevel2Enemies(string[] enemyNames)
    {
        GameObject item1 = Instantiate(Resources.Load(enemyNames[0])) as GameObject;
        item1.transform.parent = transform;
        item1.transform.localScale = new Vector3(_enemyBoxScale, _enemyBoxScale, 1f);
        item1.transform.localPosition = _enemyBoxPositions[3];
        GUIEnemyButton item1Button = item1.GetComponent<GUIEnemyButton>();
        item1Button.Cost = EnemyInfo.Instance.GetEnemyCost(item1Button.EnemyName);
        item1Button.BaseCost = item1Button.Cost;
        _enemyGUIButtonControllers.Add(item1Button);

        GameObject item2 = Instantiate(Resources.Load(enemyNames[1])) as GameObject;
        item2.transform.parent = transform;
        item2.transform.localScale = new Vector3(_enemyBoxScale, _enemyBoxScale, 1f);
        item2.transform.localPosition = _enemyBoxPositions[4];
        GUIEnemyButton item2Button = item2.GetComponent<GUIEnemyButton>();
        item2Button.Cost = EnemyInfo.Instance.GetEnemyCost(item2Button.EnemyName);
        item2Button.BaseCost = item2Button.Cost;
        _enemyGUIButtonControllers.Add(item2Button);

        UpdateEnemyCosts();

        _speedButton.disable();
        _healthButton.disable();

        _isFullyUpgraded = true;
    }

    public void UpdateEnemyCosts()
    {
        foreach (GUIEnemyButton enemyButton in _enemyGUIButtonControllers)
        {
            // Outside multiplayer the factor is 1. In multiplayer the cast truncates; for example,
            // base 10 with scale 1.25 gives 12.5, shown as 12.
            if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
            {
                enemyButton.Cost = (int)(enemyButton.BaseCost * 1f);
            }
            else
            {
                enemyButton.Cost = (int)(enemyButton.BaseCost * RPCManager.Instance.CurrentCostScale);
            }
            // The cost label is the first TextMesh found on the button or its children.
            enemyButton.GetComponentInChildren<TextMesh>().text = enemyButton.Cost.ToString();
        }
    }

    private enum TechTreePosition
    {
        Start,
        Speed,
        SpeedSpeed,
        SpeedHP,
        HP,
        HPSpeed,
        HPHP
    };
}
