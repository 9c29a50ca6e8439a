/*
 * Base behaviour for a placed tower. Start reads the tower's identity, tile, enemy layer, start
 * time and talent levels from the Photon instantiation data when that data is present. It then
 * loads base stats, adds talent bonuses, sets health, registers the tower with LevelManager and
 * FortressGameManager, and builds the health bar. The tower stays inactive until the shared
 * network clock reaches its start time; after that, ReadyToStart runs for subclasses, and Update
 * and ApplyDamage take effect. Subclasses find targets with GetEnemyInRange, while OnTriggerEnter
 * pushes nearby enemies back. Damage, a lifetime timer or disabling leads to Die, which frees the
 * tile, destroys the networked object, kills any monkey or satellite and unregisters the tower.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVu.Common;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Models;
using UnityEngine;

public class BaseTowerController : MonoBehaviour
{
    /// <summary>
    /// Added to the ray origin in GetEnemyInRange: used as is for casts toward +x, and negated for
    /// Player2 casts toward −x.
    /// </summary>
    [SerializeField]
    protected float _rangeOffset;

    /// <summary>
    /// Filled from BaseFireRate, changed additively by the FireRate talent, and multiplied for a
    /// limited time by BuffStatOverTime; subclasses read it.
    /// </summary>
    [SerializeField]
    protected float _coolDown;

    [SerializeField]
    protected float _moveSpeed;

    /// <summary>
    /// The slow value and the special slots are filled by SetBaseStats and raised by talents. Their
    /// meaning is set per subclass; for example, BasicAttackTowerController reads _towerSpecial1 as
    /// a percent chance.
    /// </summary>
    [SerializeField]
    protected float _slowEnemyPercent;

    [SerializeField]
    protected float _towerSpecial1;

    [SerializeField]
    protected float _towerSpecial2;

    [SerializeField]
    protected float _towerSpecial3;

    [SerializeField]
    protected float _towerSpecial4;

    [SerializeField]
    protected float _towerSpecial5;

    /// <summary>
    /// Added to the tower's world position to place the health bar; with the default, the bar sits
    /// 25 units left of and 45 units below the tower.
    /// </summary>
    [SerializeField]
    protected Vector3 _healthBarOffset = new Vector3(-25f, -45f, 0f);

    [SerializeField]
    protected float _amountOfDamage = 1f;

    /// <summary>
    /// Length of the enemy ray; Start may shorten it to the distance to the lane's beginning.
    /// </summary>
    [SerializeField]
    protected float _range = 1f;

    [SerializeField]
    protected float _maxHealth = 5f;

    [SerializeField]
    protected float _timeToLive = 1f;

    /// <summary>
    /// Refund for recycling at full health; Recycle scales it by the remaining health fraction.
    /// </summary>
    [SerializeField]
    protected int _maxRegainableEconomy = 1;

    /// <summary>
    /// Distance in front of the tower, along x, to which OnTriggerEnter moves an enemy that gets
    /// too close.
    /// </summary>
    [SerializeField]
    protected float _minimumEnemyDistance = 62f;

    /// <summary>
    /// When true, the tower dies _timeToLive seconds after it starts.
    /// </summary>
    [SerializeField]
    protected bool _shouldDieAfterTTLExpires;

    [SerializeField]
    protected string _attackClip;

    [SerializeField]
    protected string _idleClip;

    [SerializeField]
    protected TowerName _towerName;

    [SerializeField]
    protected tk2dAnimatedSprite _sprite;

    /// <summary>
    /// When null, the tower counts as local and takes its setup from the inspector and saved data
    /// instead of instantiation data.
    /// </summary>
    [SerializeField]
    protected PhotonView _photonView;

    [SerializeField]
    private TowerType _towerType;

    /// <summary>
    /// Resource loaded and spawned at the tower's position when it dies; an empty name skips the
    /// effect.
    /// </summary>
    [SerializeField]
    private string _deathPrefabName = "TowerExplosion";

    protected float _health;

    protected Tile _tile;

    protected MonkeyController _monkey;

    protected bool _isDead;

    /// <summary>
    /// When true, disabling a live tower runs Die, with the explosion effect removed in that path.
    /// </summary>
    protected bool _shouldDieOnDisable = true;

    protected bool _isStunned;

    /// <summary>
    /// Layer name of the targeted enemies; Start reads it to set _myNumber to 1 for "EnemyLeft" and
    /// to 2 for any other value.
    /// </summary>
    protected string _enemyLayer;

    /// <summary>
    /// Seconds of stun left. Stun raises it to the longest stun requested, and ExpireStun counts it
    /// down.
    /// </summary>
    protected float _stunTimer;

    /// <summary>
    /// Network time at which the tower activates; without instantiation data it stays 0.
    /// </summary>
    protected double _startTime;

    /// <summary>
    /// Gates Update and ApplyDamage: until StartWhenReady sets it, the tower neither restores its
    /// idle clip nor takes damage.
    /// </summary>
    protected bool _isStarted;

    protected TowerHealthBarController _healthBar;

    protected SatelliteController _satellite;

    protected bool _premiumTalentEnabled;

    protected float _damageOverTimePerSecond;

    protected float _knockbackChancePercentage;

    protected float _knockbackDistance;

    protected int _myNumber;

    private Vector3 position;

    public SatelliteController Satellite
    {
        get
        {
            return this._satellite;
        }
        set
        {
            this._satellite = value;
        }
    }

    public float Health
    {
        get
        {
            return this._health;
        }
    }

    public float MaxHealth
    {
        get
        {
            return this._maxHealth;
        }
    }

    public bool ShouldDieOnDisable
    {
        get
        {
            return this._shouldDieOnDisable;
        }
        set
        {
            this._shouldDieOnDisable = value;
        }
    }

    public bool IsStunned
    {
        get
        {
            return this._isStunned;
        }
    }

    public TowerType TypeOfTower
    {
        get
        {
            return this._towerType;
        }
    }

    public int MyNumber
    {
        get
        {
            return this._myNumber;
        }
    }

    public Tile BaseTile
    {
        get
        {
            return this._tile;
        }
        set
        {
            this._tile = value;
            // Only non-null tiles are marked, and turtle bombs and siege towers never occupy a
            // tile. Satellites set HasTower but are not stored as the tile's PlacedTower, so the
            // host remains the placed tower.
            if (!(this._tile == null) && !(this is TurtleBombController) && !(this is SiegeTowerController))
            {
                this._tile.HasTower = true;
                if (this.gameObject.tag != "Satellite")
                {
                    this._tile.PlacedTower = this.gameObject;
                }
            }
        }
    }

    public MonkeyController Monkey
    {
        get
        {
            return this._monkey;
        }
        set
        {
            this._monkey = value;
        }
    }

    public string EnemyLayer
    {
        get
        {
            return this._enemyLayer;
        }
        set
        {
            this._enemyLayer = value;
        }
    }

    public tk2dAnimatedSprite Sprite
    {
        get
        {
            return this._sprite;
        }
    }

    public bool IsBeingAttackedByHorn { get; set; }

    public bool PremiumTalentEnabled
    {
        get
        {
            return this._premiumTalentEnabled;
        }
    }

    public bool IsLocal
    {
        get
        {
            // Without a PhotonView, the tower is treated as owned by this client.
            if (this._photonView == null)
            {
                return true;
            }
            return this._photonView.isMine;
        }
    }

    public void OnGUI()
    {
    }

    /// <summary>
    /// Raises current and max health by the same amount, so the missing health is unchanged. Dead
    /// towers and amounts of zero or less are ignored.
    /// </summary>
    public void AddMaxHealth(int amount)
    {
        if (!this._isDead && this._health > 0f && amount > 0)
        {
            this._maxHealth += (float)amount;
            this._health += (float)amount;
        }
    }

    public void BuffStatOverTime(TowerTalentName stat, float multiplier, float time)
    {
        if (multiplier > 0f && time > 0f)
        {
            base.StartCoroutine(this.BuffStatOverTimeRoutine(stat, multiplier, time));
        }
    }

    /// <summary>
    /// Applies the multiplier, waits, then divides it back out. Example: range 100 with multiplier
    /// 1.5 becomes 150 for the given time, then 100 again. Because the undo divides the current
    /// value, overlapping buffs on one stat unwind to the starting value if nothing else changes
    /// the stat meanwhile. For stats other than FireRate, Range and Damage, the routine only waits.
    /// </summary>
    private IEnumerator BuffStatOverTimeRoutine(TowerTalentName stat, float multiplier, float time)
    {
        switch (stat)
        {
            case TowerTalentName.FireRate:
                // A stat at zero is left untouched and the routine ends without waiting, so
                // nothing is divided back later.
                if (this._coolDown == 0)
                {
                    yield break;
                }
                this._coolDown = this._coolDown * multiplier;
                break;
            case TowerTalentName.Range:
                if (this._range == 0)
                {
                    yield break;
                }
                this._range = this._range * multiplier;
                break;
            case TowerTalentName.Damage:
                if (this._amountOfDamage == 0)
                {
                    yield break;
                }
                this._amountOfDamage = this._amountOfDamage * multiplier;
                break;
        }
        yield return new WaitForSeconds(time);
        switch (stat)
        {
            case TowerTalentName.FireRate:
                this._coolDown = this._coolDown / multiplier;
                break;
            case TowerTalentName.Range:
                this._range = this._range / multiplier;
                break;
            case TowerTalentName.Damage:
                this._amountOfDamage = this._amountOfDamage / multiplier;
                break;
        }
        yield break;
    }

    public TowerName GetTowerName()
    {
        return this._towerName;
    }

    protected virtual void EnablePremiumTalent()
    {
        this._premiumTalentEnabled = true;
    }

    /// <summary>
    /// Copies only the values the tower data provides; a null tower or a missing value keeps the
    /// inspector setting. Must run before CheckTalentTrees, whose bonuses add to these base values.
    /// </summary>
    protected void SetBaseStats(Tower tower)
    {
        if (tower != null)
        {
            if (tower.BaseHP.HasValue)
            {
                this._maxHealth = tower.BaseHP.Value;
            }
            if (tower.BaseDamage.HasValue)
            {
                this._amountOfDamage = tower.BaseDamage.Value;
            }
            if (tower.BaseRange.HasValue)
            {
                this._range = tower.BaseRange.Value;
            }
            if (tower.BaseFireRate.HasValue)
            {
                this._coolDown = tower.BaseFireRate.Value;
            }
            if (tower.BaseMoveSpeed.HasValue)
            {
                this._moveSpeed = tower.BaseMoveSpeed.Value;
            }
            if (tower.BaseSlowEnemyPercent.HasValue)
            {
                this._slowEnemyPercent = tower.BaseSlowEnemyPercent.Value;
            }
            if (tower.BaseTowerSpecial.HasValue)
            {
                this._towerSpecial1 = tower.BaseTowerSpecial.Value;
            }
            if (tower.BaseTowerSpecial2.HasValue)
            {
                this._towerSpecial2 = tower.BaseTowerSpecial2.Value;
            }
            if (tower.BaseTowerSpecial3.HasValue)
            {
                this._towerSpecial3 = tower.BaseTowerSpecial3.Value;
            }
            if (tower.BaseTowerSpecial4.HasValue)
            {
                this._towerSpecial4 = tower.BaseTowerSpecial4.Value;
            }
            if (tower.BaseTowerSpecial5.HasValue)
            {
                this._towerSpecial5 = tower.BaseTowerSpecial5.Value;
            }
        }
    }

    /// <summary>
    /// Entries 0 and 1 of the level list pick the first two talents of tree A, and entries 2 and 3
    /// the first two of tree B. Entry 4 only switches on the premium talent when it is above 0. A
    /// level L applies StatIncreases[L-1], so level 0 adds nothing. Example: levels [2,0,1,0,1] add
    /// A[0].StatIncreases[1] and B[0].StatIncreases[0] and enable the premium talent. Entries past
    /// index 4 have no effect.
    /// </summary>
    private void CheckTalentTrees(Tower tower, List<int> talentTreeLevels = null)
    {
        List<TowerTalent> talentTreeA = tower.TalentTreeA;
        List<TowerTalent> talentTreeB = tower.TalentTreeB;
        if (talentTreeLevels == null)
        {
            // Without network data, the levels come from the locally saved upgrades for this tower
            // name.
            talentTreeLevels = DataManager.Instance.SavedUpgradeData[this._towerName];
        }
        for (int i = 0; i < talentTreeLevels.Count; i++)
        {
            TowerTalent towerTalent = null;
            switch (i)
            {
                case 0:
                    if (talentTreeA.Count > 0)
                    {
                        towerTalent = talentTreeA[0];
                    }
                    break;
                case 1:
                    if (talentTreeA.Count > 1)
                    {
                        towerTalent = talentTreeA[1];
                    }
                    break;
                case 2:
                    if (talentTreeB.Count > 0)
                    {
                        towerTalent = talentTreeB[0];
                    }
                    break;
                case 3:
                    if (talentTreeB.Count > 1)
                    {
                        towerTalent = talentTreeB[1];
                    }
                    break;
                case 4:
                    if (talentTreeLevels[i] > 0)
                    {
                        this.EnablePremiumTalent();
                    }
                    break;
            }
            // Levels beyond a talent's StatIncreases count are skipped, not clamped.
            int num = talentTreeLevels[i] - 1;
            if (num >= 0 && towerTalent != null && towerTalent.StatIncreases.Count > num)
            {
                this.PopulateTalent(towerTalent.Talent, towerTalent.StatIncreases[num]);
            }
        }
    }

    /// <summary>
    /// Adds the amount to the matching stat; FireRate adds directly to the cooldown value. Talent
    /// names without a case here, such as Range, change nothing.
    /// </summary>
    private void PopulateTalent(TowerTalentName talent, float amount)
    {
        switch (talent)
        {
            case TowerTalentName.Health:
                this._maxHealth += amount;
                break;
            case TowerTalentName.Damage:
                this._amountOfDamage += amount;
                break;
            case TowerTalentName.FireRate:
                this._coolDown += amount;
                break;
            case TowerTalentName.MoveSpeed:
                this._moveSpeed += amount;
                break;
            case TowerTalentName.SlowEnemyPercent:
                this._slowEnemyPercent += amount;
                break;
            case TowerTalentName.TowerSpecial1:
                this._towerSpecial1 += amount;
                break;
            case TowerTalentName.TowerSpecial2:
                this._towerSpecial2 += amount;
                break;
            case TowerTalentName.TowerSpecial3:
                this._towerSpecial3 += amount;
                break;
            case TowerTalentName.TowerSpecial4:
                this._towerSpecial4 += amount;
                break;
        }
    }

    /// <summary>
    /// Loads and spawns the HealthBar resource, offsets it from the tower and parents it to the
    /// tower so it follows. If the spawned object lacks a TowerHealthBarController, _healthBar
    /// stays null and ApplyDamage skips bar updates.
    /// </summary>
    protected void SetupHealthBar()
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("HealthBar")) as GameObject;
        TowerHealthBarController component = gameObject.GetComponent<TowerHealthBarController>();
        if (component != null)
        {
            this._healthBar = component;
            Vector3 position = base.gameObject.transform.position;
            position += this._healthBarOffset;
            this._healthBar.transform.position = position;
            this._healthBar.transform.parent = base.gameObject.transform;
        }
    }

    public virtual void Start()
    {
        int[] array = null;
        // Instantiation data layout: [0] object name, [1] tile name, [2] enemy layer, [3] start
        // time, [4] talent levels as int[]. This lets remote copies match the spawning client,
        // including its talents.
        if (this._photonView != null && this._photonView.instantiationData != null)
        {
            base.name = (string)this._photonView.instantiationData[0];
            this._tile = LaneManager.Instance.GetTileByName((string)this._photonView.instantiationData[1]);
            // Turtle-tagged objects leave the tile free; satellites mark it occupied without
            // replacing its PlacedTower.
            if (base.tag != "Turtle")
            {
                this._tile.HasTower = true;
                if (base.gameObject.tag != "Satellite")
                {
                    this._tile.PlacedTower = base.gameObject;
                }
            }
            this._enemyLayer = (string)this._photonView.instantiationData[2];
            this._startTime = (double)this._photonView.instantiationData[3];
            array = (int[])this._photonView.instantiationData[4];
        }
        this._myNumber = ((!(this._enemyLayer == "EnemyLeft")) ? 2 : 1);
        if (this._towerName != TowerName.NONE)
        {
            Tower tower;
            TowerInfo.Instance.GetTower(this._towerName.ToString(), out tower);
            this.SetBaseStats(tower);
            // Talents apply only when tower data was found; an array received from the network
            // takes precedence over saved data.
            if (tower != null)
            {
                if (array == null)
                {
                    this.CheckTalentTrees(tower, null);
                }
                else
                {
                    List<int> talentTreeLevels = new List<int>(array);
                    this.CheckTalentTrees(tower, talentTreeLevels);
                }
            }
        }
        // Health is set to the max only after talents are applied, so Health talent bonuses count.
        this._health = this._maxHealth;
        LevelManager.Instance.AddTower(this);
        this.IsBeingAttackedByHorn = false;
        this.SetupHealthBar();
        // Keyed by object name; OnDestroy removes the entry by the same name.
        FortressGameManager.Instance.CurrentTowers.Add(base.gameObject.name, this);
        // OccupiedGenerator-tagged towers keep their current animation instead of starting the
        // idle clip.
        if (this._sprite != null && base.tag != "OccupiedGenerator")
        {
            this._sprite.Play(this._idleClip);
        }
        this.Monkey = null;
        if (this._tile != null)
        {
            // Caps the range at the horizontal distance to the lane's beginning. Example: a tower
            // at x 300 with the lane beginning at x 100 has its range of 250 cut to 200; a range
            // of 150 stays.
            float num = Mathf.Abs(this._tile.CurrentLane.Beginning.x - base.gameObject.transform.position.x);
            if (this._range > num)
            {
                this._range = num;
            }
        }
        base.StartCoroutine(this.StartWhenReady());
    }

    public virtual bool CanReceiveSatellite()
    {
        return this._satellite == null;
    }

    /// <summary>
    /// Polls once per frame until PhotonNetwork.time reaches _startTime, so clients activate the
    /// tower together. It then runs ReadyToStart and, when enabled, starts the lifetime timer.
    /// </summary>
    protected IEnumerator StartWhenReady()
    {
        this._isStarted = false;
        while (PhotonNetwork.time < this._startTime)
        {
            yield return null;
        }
        this._isStarted = true;
        this.ReadyToStart();
        if (this._shouldDieAfterTTLExpires)
        {
            base.StartCoroutine(this.DieAfterTTLExpires());
        }
        yield return null;
        yield break;
    }

    protected virtual void ReadyToStart()
    {
    }

    public virtual void Update()
    {
        if (this._isStarted)
        {
            // Returns to the idle clip whenever the current clip has stopped playing.
            if (this._sprite != null && !this._sprite.isPlaying())
            {
                this._sprite.Play(this._idleClip);
            }
            // Debug ray only: it points toward +x in single player or on Player1 tiles, and toward
            // −x otherwise.
            if (FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || this._tile.name.Contains("Player1"))
            {
                Debug.DrawRay(base.transform.position, new Vector3(this._range, 0f, 0f), Color.red, 0f);
            }
            else
            {
                Debug.DrawRay(base.transform.position, new Vector3(-1f * this._range, 0f, 0f), Color.red, 0f);
            }
        }
    }

    /// <summary>
    /// Keeps enemies from overlapping the tower. A live, non-rock enemy within 10 units vertically,
    /// and between 10 units behind and _minimumEnemyDistance in front, is moved to exactly that
    /// distance in front, taking the tower's y and z. Example: with the tower at x 200 and a
    /// distance of 62, an enemy at x 230 moves to x 262, while one at x 185 is left alone. On
    /// Player2 tiles in multiplayer, "in front" means −x.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(other.name);
        if (enemyComponent != null && enemyComponent.tag != "Rock" && !enemyComponent.IsDead)
        {
            float num = Mathf.Abs(enemyComponent.transform.position.y - base.transform.position.y);
            if (num < 10f)
            {
                float x = enemyComponent.transform.position.x;
                if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer)
                {
                    if (this._tile.name.Contains("Player1"))
                    {
                        if (x > base.transform.position.x - 10f && x < base.transform.position.x + this._minimumEnemyDistance)
                        {
                            enemyComponent.transform.position = base.transform.position + new Vector3(this._minimumEnemyDistance, 0f, 0f);
                        }
                    }
                    else if (x < base.transform.position.x + 10f && x > base.transform.position.x - this._minimumEnemyDistance)
                    {
                        enemyComponent.transform.position = base.transform.position + new Vector3(-this._minimumEnemyDistance, 0f, 0f);
                    }
                }
                else if (x > base.transform.position.x - 10f && x < base.transform.position.x + this._minimumEnemyDistance)
                {
                    enemyComponent.transform.position = base.transform.position + new Vector3(this._minimumEnemyDistance, 0f, 0f);
                }
            }
        }
    }

    protected virtual GameObject GetEnemyInRange()
    {
        if (!this._isStunned)
        {
            // Turns the layer name into a one-bit mask, so the ray hits only that layer.
            int mask = 1 << LayerMask.NameToLayer(this._enemyLayer);
            RaycastHit raycastHit;
            // Outside multiplayer and AI multiplayer matches, or on Player1 tiles, the ray goes
            // toward +x. On Player2 tiles it goes toward −x. Each ray reaches _range from the
            // offset origin. Returns the first object hit, or null when the tower is stunned or
            // nothing is hit.
            if ((FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer && !FortressGameManager.Instance.IsMultiplayerAIMatch) || this._tile.name.Contains("Player1"))
            {
                if (Physics.Raycast(base.transform.position + new Vector3(this._rangeOffset, 0f, 0f), new Vector3(1f, 0f, 0f), out raycastHit, this._range, mask))
                {
                    Debug.DrawRay(base.transform.position, new Vector3(1f * this._range, 0f, 0f), Color.red, 0f);
                    return raycastHit.collider.gameObject;
                }
            }
            if (this._tile.name.Contains("Player2") && Physics.Raycast(base.transform.position + new Vector3(this._rangeOffset * -1f, 0f, 0f), new Vector3(-1f, 0f, 0f), out raycastHit, this._range, mask))
            {
                Debug.DrawRay(base.transform.position, new Vector3(-1f * this._range, 0f, 0f), Color.red, 0f);
                return raycastHit.collider.gameObject;
            }
        }
        return null;
    }

    protected virtual void Attack()
    {
    }

    public virtual void ApplyDamage(float amountOfDamage, GameObject attacker)
    {
        // Damage before the start time is ignored. Health may drop below zero, and the health bar
        // receives that raw value.
        if (this._isStarted)
        {
            this._health -= amountOfDamage;
            if (this._healthBar != null)
            {
                this._healthBar.SetHealth(this._health, this._maxHealth);
            }
            // Each hit starts a new five-second DamageGlobal routine on LevelManager's shared
            // flag.
            base.StartCoroutine(this.DamageGlobal());
            if (this._health <= 0f)
            {
                // Only the owning client counts the kill, and hero towers are not counted.
                if (this.IsLocal && base.tag != "HeroTower")
                {
                    LevelManager.Instance.TowersDestroyed++;
                }
                this.Die(false);
                // The hero's distress reaction plays only for towers on this player's side, or for
                // any tower outside multiplayer.
                if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer || this._tile.name.Contains("Player" + FortressGameManager.Instance.MyNumber))
                {
                    if (GameHUDMenuController.Instance != null)
                    {
                        GameHUDMenuController.Instance.Hero.Distress();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tints the sprite blue and keeps whichever stun time is longer. Example: with 1 second left,
    /// a stun of 3 gives 3, while a stun of 0.5 keeps 1. Only the first stun starts ExpireStun, so
    /// repeated stuns extend one countdown instead of starting several. Returns true in every case.
    /// </summary>
    public virtual bool Stun(GameObject stunner, float stunTime)
    {
        if (this._sprite != null)
        {
            this._sprite.color = new Color(0f, 0f, 1f, 1f);
        }
        if (stunTime > this._stunTimer)
        {
            this._stunTimer = stunTime;
        }
        if (!this._isStunned)
        {
            base.StartCoroutine(this.ExpireStun());
        }
        this._isStunned = true;
        return true;
    }

    /// <summary>
    /// Subtracts frame time at the end of each frame, then clears the stun and the tint.
    /// </summary>
    protected IEnumerator ExpireStun()
    {
        while (this._stunTimer > 0f)
        {
            yield return new WaitForEndOfFrame();
            this._stunTimer -= Time.deltaTime;
        }
        this.UnStun();
        yield break;
    }

    public virtual void UnStun()
    {
        this._isStunned = false;
        if (this._sprite != null)
        {
            this._sprite.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    protected virtual IEnumerator DieAfterTTLExpires()
    {
        yield return new WaitForSeconds(this._timeToLive);
        this.Die(false);
        yield break;
    }

    private void Recycle()
    {
        // The refund is the max refund times the remaining health fraction, truncated. Example: 10
        // × (3 / 5) = 6, while 5 × (2 / 3) = 3.33 becomes 3.
        int num = (int)((float)this._maxRegainableEconomy * (this._health / this._maxHealth));
        if (LevelManager.Instance != null)
        {
            GameHUDMenuController.Instance.PlayRecycleSound();
            LevelManager.Instance.IncreaseEconomy(num);
        }
    }

    public virtual void Die(bool shouldRecycle = false)
    {
        // Only the player whose number matches the tower's may recycle it; other players return
        // without any effect.
        if (shouldRecycle)
        {
            if (this._myNumber != FortressGameManager.Instance.MyNumber)
            {
                return;
            }
            this.Recycle();
        }
        // In multiplayer, only the client whose number appears in the object name runs the
        // teardown; PhotonNetwork.Destroy then removes the networked copies.
        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && !base.name.Contains("Player" + FortressGameManager.Instance.MyNumber))
        {
            return;
        }
        // A second call returns here, so the tile, network object and monkey are released once.
        if (this._isDead)
        {
            return;
        }
        if (!this._isDead)
        {
            this._isDead = true;
            // Satellites and turtle bombs never held the tile's PlacedTower, so they leave the
            // tile as it is.
            if (this._tile != null && base.gameObject.tag != "Satellite" && !(this is TurtleBombController))
            {
                this._tile.HasTower = false;
                this._tile.PlacedTower = null;
            }
            // Only objects that Photon instantiated are destroyed here.
            if (base.gameObject != null && PhotonNetwork.networkingPeer.instantiatedObjects.ContainsValue(base.gameObject))
            {
                PhotonNetwork.Destroy(base.gameObject);
            }
            if (this._monkey != null)
            {
                this._monkey.Die();
            }
        }
        // These steps sit outside the _isDead block, and a repeat call returns before reaching
        // them.
        if (this._satellite != null)
        {
            this._satellite.Die(false);
            this._satellite = null;
        }
        // OnDisable empties this name, so a tower removed by disabling leaves no explosion.
        if (this._deathPrefabName.Length > 0)
        {
            GameObject original = Resources.Load(this._deathPrefabName) as GameObject;
            UnityEngine.Object.Instantiate(original, base.transform.position, Quaternion.identity);
        }
        LevelManager.Instance.RemoveTower(this);
    }

    /// <summary>
    /// Keeps LevelManager's shared taking-damage flag on for five seconds after a hit.
    /// </summary>
    protected IEnumerator DamageGlobal()
    {
        LevelManager.Instance._isTakingDamage = true;
        yield return new WaitForSeconds(5f);
        LevelManager.Instance._isTakingDamage = false;
        yield break;
    }

    protected void PlayAnimation(string clip)
    {
        if (!(this._sprite == null) && !(clip == string.Empty))
        {
            this._sprite.Play(clip);
        }
    }

    /// <summary>
    /// Disabling a live tower still frees its tile and unregisters it, but without the explosion
    /// effect.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (!this._isDead && this._shouldDieOnDisable)
        {
            this._deathPrefabName = string.Empty;
            this.Die(false);
        }
    }

    /// <summary>
    /// Removes the name-keyed entry that Start added.
    /// </summary>
    private void OnDestroy()
    {
        FortressGameManager.Instance.CurrentTowers.Remove(base.name);
    }
}
