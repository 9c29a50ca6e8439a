/*
 * Shared hero behaviour: loading weapon stats and talent bonuses, the pickup, drop and cooldown
 * cycle, the return to an idle animation, voice lines and emotion throttling. Start launches
 * StartWhenReady. That coroutine loads stats and sounds, fills ammo, waits in campaign for the
 * level to begin, wires input for the local player's hero, then runs SetHero and Pickup. After a
 * use, Drop disarms the hero; when ammo is spent, Cooldown waits CoolDownTime, refills ammo and
 * calls Pickup again. _primary chooses which weapon's fields the stat properties, sounds and clips
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Photon;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using SkyVu.Common;
using SkyVuEngine.Core.Animation;

/// <summary>
/// This is the base class for all heroes in the game.
/// It contains all code that isn't attack or generate specific.
/// </summary>
public class HeroBase : MonoBehaviour {

	/// <summary>
	/// GameObject that contains the reload particle to instantiate
	/// </summary>
	[SerializeField] private GameObject _reloadParticlePrefab;

	[SerializeField] protected int _weapon1Ammo;
	[SerializeField] protected int _weapon2Ammo;
	[SerializeField] private float _weapon1Damage;
	[SerializeField] private float _weapon2Damage;
	[SerializeField] private float _primaryCoolDownTime;
	[SerializeField] private float _secondaryCoolDownTime;

	/// <summary>
	/// Tower-specific values from item attributes and talents. Whichever weapon is active writes
	/// them, so they are shared rather than split per weapon.
	/// </summary>
	[SerializeField] protected float _towerSpecial1;
	[SerializeField] protected float _towerSpecial2;
	[SerializeField] protected float _towerSpecial3;
	[SerializeField] protected float _towerSpecial4;
	[SerializeField] protected float _towerSpecial5;

	/// <summary>
	/// Hero number is the player this hero belongs to
	/// </summary>
	[SerializeField] protected int _heroNumber;

	/// <summary>
	/// All of these are animation clip names
	/// </summary>
	[SerializeField] protected string _idleClip;
	[SerializeField] protected string _weaponPickup1;
	[SerializeField] protected string _weaponPickup2;
	[SerializeField] protected string _weaponDrop1;
	[SerializeField] protected string _weaponDrop2;
	[SerializeField] protected string _weaponIdle1;
	[SerializeField] protected string _weaponIdle2;
	[SerializeField] protected string _attackClip1;
	[SerializeField] protected string _attackClip2;
	[SerializeField] protected string _annoyedClip;
	[SerializeField] protected string _distressedClip;
	[SerializeField] protected string _excitedClip;

	/// <summary>
	/// How often the hero can play an expression
	/// </summary>
	[SerializeField] protected float _expressionInterval;

	/// <summary>
	/// How many expressions can be made in a interval
	/// </summary>
	[SerializeField] protected int _expressionsPerInterval;

	/// <summary>
	/// The amount of time since you haven't used the ability to become annoyed
	/// </summary>
	[SerializeField] protected float _annoyWaitTime;

	/// <summary>
	/// Gates input in subclasses. Drop and a campaign dialog clear it; Pickup, SetHeroActive and
	/// StartWhenReady set it.
	/// </summary>
	protected bool _heroActive = true;
	/// <summary>
	/// Uses left before Cooldown. It is set from DefaultAmmo and raised to at least 1 at start.
	/// </summary>
	protected int _currentAmmo;

	protected tk2dAnimatedSprite _sprite;

	[SerializeField] protected InteractionController _interactionController;

	[SerializeField] protected float _weapon1FireRate = 1f;
	[SerializeField] protected float _weapon2FireRate = 1f;

	protected bool _premiumTalentEnabled;

	[SerializeField] protected bool _primary = true;

	protected bool _expressingEmotion;
	/// <summary>
	/// Start time of the current expression window and the count used in it, both read by
	/// ExpressEmotion.
	/// </summary>
	protected float _lastExpressionInterval;
	protected int _expressionsThisInterval;

	protected float _lastAbilityUseTime;

	protected bool _isAnnoyed;
	protected bool _pickingUp;
	protected bool _dropping;
	protected bool _onCoolDown;
	/// <summary>
	/// Set when Pickup finishes and cleared at the start of Drop.
	/// </summary>
	private bool _pickedUp;

	/// <summary>
	/// Whether or not the hero currently is using their hero
	/// </summary>
	protected bool _isUsingHero;

	/// <summary>
	/// Label for weapon 1
	/// </summary>
	[SerializeField] protected int _weapon1LabelId = -1;
	/// <summary>
	/// Label for weapon 2
	/// </summary>
	[SerializeField] protected int _weapon2LabelId = -1;
	
	/// <summary>
	/// Whether or not this hero has a current tower
	/// </summary>
	[SerializeField] protected bool _hasTowers;



	/// <summary>
	/// GameObject to use for the recharge HUD
	/// </summary>
	[SerializeField] protected GameObject _rechargeHUD;

	protected Camera _camera;

	// sound files
	[SerializeField] protected List<string> _weapon1Sounds;
	[SerializeField] protected List<string> _weapon2Sounds;
	[SerializeField] protected string _weapon1PickupSound;
	[SerializeField] protected string _weapon2PickupSound;
	[SerializeField] protected List<string> _distressedSounds;
	[SerializeField] protected List<string> _excitedSounds;
	[SerializeField] protected List<string> _finishRechargingSounds;
	[SerializeField] protected List<string> _startRechargingSounds;
	[SerializeField] protected List<string> _annoyedSounds;
	/// <summary>
	/// Time of the last voice line, used by PlayRandomVoiceEvent's cooldown.
	/// </summary>
	protected float _lastVoiceEvent;
	
	/// <summary>
	/// Set during the Generator and AttackTower tutorials. Pickup and Drop then return at once, and
	/// StartWhenReady skips wiring input.
	/// </summary>
	protected bool _disableHero;

	/// <summary>
	/// True while more than one finger is down. Subclasses abandon a press when it is set.
	/// </summary>
	protected bool _multiTouch;

	///////////////////////////////////////////////////////////////////
	#region PROPERTIES
	///////////////////////////////////////////////////////////////////
	public bool IsActive {
		get { return _heroActive; }
	} 
	
	public bool IsUsingHero {
		get { return _isUsingHero; }
	}
	
	public int HeroNumber {
		get { return _heroNumber; }
		set { _heroNumber = value; }
	}
	
	public bool Primary {
		get { return _primary; }
		set { _primary = value; }
	}

	/// <summary>
	/// Chosen by the local player's number, not this hero's: any non-multiplayer mode or local
	/// player 1 targets EnemyLeft.
	/// </summary>
	public string EnemyLayer {
		get { return (FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 1) ? "EnemyLeft" : "EnemyRight"; }
	}
	
	/// <summary>
	/// Damage, DefaultAmmo and CoolDownTime each return the weapon 1 or weapon 2 value according to
	/// _primary.
	/// </summary>
	public float Damage {
		get {
			if(_primary) {
				return _weapon1Damage;
			}
			else {
				return _weapon2Damage;
			}
		}
	}
	
	public int CurrentAmmo {
		get { return _currentAmmo; }
	}
	
	public int DefaultAmmo {
		get {
			if(_primary) {
				return _weapon1Ammo;
			}
			else {
				return _weapon2Ammo;
			}
		}
	}

	public float CoolDownTime {
		get {
			if (_primary)
			{
				return _primaryCoolDownTime;
			}
			else
			{
				return _secondaryCoolDownTime;
			}
		}
	}

	public bool IsOnCoolDown {
		get { return _onCoolDown; }
	}
	
	public tk2dAnimatedSprite Sprite {
		get { return _sprite; }
	}
	
	public bool PickedUp {
		get { return _pickedUp; }
	}
	
	public bool Dropping {
		get { return _dropping; }
	}
	
	public bool PickingUp {
		get { return _pickingUp; }
	}
	
	public bool HasTower {
		get { return _hasTowers; }
		set { _hasTowers = value; }
	}
	
	#endregion
	///////////////////////////////////////////////////////////////////
	#region BASE FUNCTIONS
	///////////////////////////////////////////////////////////////////

	protected virtual void Awake() {
		_sprite = GetComponent<tk2dAnimatedSprite>();

		// Takes the first InteractionController found in the scene; OnDestroy detaches handlers
		// from this instance.
		_interactionController = FindObjectOfType(typeof(InteractionController)) as InteractionController;
		
		_camera = CameraManager.MainCamera;
		
		// Starts the ability-use clock at spawn; UseAbility resets it.
		_lastAbilityUseTime = Time.time;
	}

	/// <summary>
	/// Only the active weapon's block runs. Item attributes whose value parses as a float overwrite
	/// the serialized defaults, and values that do not parse are skipped. Ammo is truncated, so a
	/// parsed 3.7 gives 3.
	/// </summary>
	protected virtual void LoadWeaponStats() {

		if(DataManager.Instance.GameItemDictionary.ContainsKey(_weapon1LabelId) && Primary) {
			GameItem weapon = DataManager.Instance.GameItemDictionary[_weapon1LabelId];
			
			foreach(GameItem.GameItemAttribute att in weapon.Attributes) {
				float? floatAtt = Parsers.ParseFloat(att.Value);
				
				if(floatAtt.HasValue) {
					switch((GameItemAttributeType)att.GameItemAttributeType) {
					case GameItemAttributeType.Damage:
						_weapon1Damage = (float)floatAtt;
						break;
					case GameItemAttributeType.Ammo:
						_weapon1Ammo = (int)floatAtt;
						break;
					case GameItemAttributeType.ReloadTime:
						_primaryCoolDownTime = (float)floatAtt;
						break;
					case GameItemAttributeType.FireRate:
						_weapon1FireRate = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial1:
						_towerSpecial1 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial2:
						_towerSpecial2 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial3:
						_towerSpecial3 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial4:
						_towerSpecial4 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial5:
						_towerSpecial5 = (float)floatAtt;
						break;
					}
				}
			}
		}
		
		if(DataManager.Instance.GameItemDictionary.ContainsKey(_weapon2LabelId) && !Primary) {
			GameItem weapon = DataManager.Instance.GameItemDictionary[_weapon2LabelId];
			
			foreach(GameItem.GameItemAttribute att in weapon.Attributes) {
				float? floatAtt = Parsers.ParseFloat(att.Value);
				
				if(floatAtt.HasValue) {
					switch((GameItemAttributeType)att.GameItemAttributeType) {
					case GameItemAttributeType.Damage:
						_weapon2Damage = (float)floatAtt;
						break;
					case GameItemAttributeType.Ammo:
						_weapon2Ammo = (int)floatAtt;
						break;
					case GameItemAttributeType.ReloadTime:
						_secondaryCoolDownTime = (float)floatAtt;
						break;
					case GameItemAttributeType.FireRate:
						_weapon2FireRate = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial1:
						_towerSpecial1 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial2:
						_towerSpecial2 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial3:
						_towerSpecial3 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial4:
						_towerSpecial4 = (float)floatAtt;
						break;
					case GameItemAttributeType.TowerSpecial5:
						_towerSpecial5 = (float)floatAtt;
						break;
					}
				}
			}
		}

		// Talents are applied after attributes so their increases add to the item's values instead
		// of being overwritten. The index 0 or 1 tells PopulateBasicStats which weapon's fields to
		// change.
		Tower weapon1 = TowerInfo.Instance.GetTower(_weapon1LabelId);
		Tower weapon2 = TowerInfo.Instance.GetTower(_weapon2LabelId);
		if(weapon1 != null && Primary) {
			PopulateWeaponTalents(weapon1, 0);
		}
		
		if(weapon2 != null && !Primary) {
			PopulateWeaponTalents(weapon2, 1);
		}

	}

	/// <summary>
	/// Plays only when the cooldown, scaled by timeScale, has passed and a roll succeeds. The int
	/// Random.Range gives 0 to 99, so a chance of 75 passes on 76 of 100 values. With the default
	/// cooldown of 10 at timeScale 0.5, another line is allowed 5 s after the last.
	/// </summary>
	protected void PlayRandomVoiceEvent(List<string> soundList, float chanceToPlay = 75f, float cooldown = 10f)
	{
		if (Time.time > _lastVoiceEvent + cooldown * Time.timeScale && 
			UnityEngine.Random.Range(0, 100) <= chanceToPlay) {
			_lastVoiceEvent = Time.time;
			AudioController.Instance.PlayCachedVoice(soundList);
		}
	}

	/// <summary>
	/// Adds the talent's increase at the given level to the matching stat; weapon 0 means weapon
	/// 1's fields, and any other value means weapon 2's. A level past the table is clamped to the
	/// last entry, so 3 entries at level 5 use index 2. An empty table adds nothing. Tower specials
	/// ignore weapon.
	/// </summary>
	protected void PopulateBasicStats(TowerTalent talent, int level, int weapon)
	{
		
		if(talent.StatIncreases.Count == 0) {
			return;
		}
		
		if(talent.StatIncreases.Count <= level) {
			level = talent.StatIncreases.Count-1;
		}

		switch(talent.Talent) {
		case TowerTalentName.FireRate:
			if(weapon == 0) {
				_weapon1FireRate += talent.StatIncreases[level];
			}
			else {
				_weapon2FireRate += talent.StatIncreases[level];
			}
			break;
		case TowerTalentName.Damage:
			if(weapon == 0) {
				_weapon1Damage += talent.StatIncreases[level];
			}
			else {
				_weapon2Damage += talent.StatIncreases[level];
			}
			break;
		case TowerTalentName.Ammo:
			if(weapon == 0) {
				// The increase is truncated to an int before it is added to ammo.
				_weapon1Ammo += (int)talent.StatIncreases[level];
			}
			else {
				_weapon2Ammo += (int)talent.StatIncreases[level];
			}
			break;
		case TowerTalentName.ReloadSpeed:
			if(weapon == 0) {
				// The increase is added to the stored cooldown, so a negative entry shortens the
				// wait.
				_primaryCoolDownTime += talent.StatIncreases[level];
			}
			else {
				_secondaryCoolDownTime += talent.StatIncreases[level];
			}
			break;
		case TowerTalentName.TowerSpecial1:
			_towerSpecial1 += talent.StatIncreases[level];
			break;
		case TowerTalentName.TowerSpecial2:
			_towerSpecial2 += talent.StatIncreases[level];
			break;
		case TowerTalentName.TowerSpecial3:
			_towerSpecial3 += talent.StatIncreases[level];
			break;
		case TowerTalentName.TowerSpecial4:
			_towerSpecial4 += talent.StatIncreases[level];
			break;
		case TowerTalentName.TowerSpecial5:
			_towerSpecial5 += talent.StatIncreases[level];
			break;
		}
	}

	/// <summary>
	/// A saved value of 0 gives level -1 and skips the talent. Subclasses can override this to
	/// handle particular talents before or after the basic stats.
	/// </summary>
	protected virtual void PopulateWeaponTalent(TowerTalent talent, int level, int weapon)
	{
		if(level < 0) {
			return;
		}

		PopulateBasicStats(talent, level, weapon);
	}

	/// <summary>
	/// Saved data has five slots. Slots 0 and 1 level the first two talents of tree A, slot 2
	/// levels the first of tree B, slot 3 is not read here, and slot 4 above zero enables
	/// _premiumTalentEnabled. Each level is the saved value minus one, so saved 2 uses
	/// StatIncreases[1]. A NONE tower keeps five zeros, so every talent is skipped.
	/// </summary>
	protected virtual void PopulateWeaponTalents(Tower weaponData, int weapon)
	{
		List<int> savedData = new List<int>(new int[]{ 0, 0, 0, 0, 0 });
		
		// get this weapon's tower's saved talent upgrade data
		if(weaponData.TowerNameEnum != TowerName.NONE) {
			savedData = DataManager.Instance.SavedUpgradeData[weaponData.TowerNameEnum];
		}
		
		if(weaponData.TalentTreeA.Count > 0) {
			TowerTalent talent = weaponData.TalentTreeA[0];
			int level = savedData[0]-1;
			PopulateWeaponTalent(talent, level, weapon);
		}
		
		if(weaponData.TalentTreeA.Count > 1) {
			TowerTalent talent = weaponData.TalentTreeA[1];
			int level = savedData[1]-1;
			PopulateWeaponTalent(talent, level, weapon);
		}
		
		if(weaponData.TalentTreeB.Count > 0) {
			TowerTalent talent = weaponData.TalentTreeB[0];
			int level = savedData[2]-1;
			PopulateWeaponTalent(talent, level, weapon);
		}
		
		if(savedData[4] > 0) {
			_premiumTalentEnabled = true;
		}
	}

	protected virtual void LoadResources() {
		// Voice lists are preloaded only for the local player's hero. The active weapon's pickup
		// and attack sounds are loaded for every hero.
		if (_heroNumber == FortressGameManager.Instance.MyNumber) {
			List<string> sounds = new List<string>();
			sounds.AddRange(_distressedSounds);
			sounds.AddRange(_excitedSounds);
			sounds.AddRange(_annoyedSounds);
			sounds.AddRange(_finishRechargingSounds);
			sounds.AddRange(_startRechargingSounds);

			foreach (var sound in sounds) {
				AudioController.Instance.LoadSound(sound);
			}
		}
		if (Primary)
		{
			AudioController.Instance.LoadSound(_weapon1PickupSound);

			foreach (var sound in _weapon1Sounds)
			{
				AudioController.Instance.LoadSound(sound);
			}
		}
		else {
			AudioController.Instance.LoadSound(_weapon2PickupSound);
			foreach (var sound in _weapon2Sounds)
			{
				AudioController.Instance.LoadSound(sound);
			}
		}
	}

	/// <summary>
	/// Start based on game mode.
	/// </summary>
	protected virtual void Start() {
		
		StartCoroutine("StartWhenReady");
	}
	
	/// <summary>
	/// Wait for any external things we need to be done before Starting
	/// The Start method calls this method
	/// </summary>
	private IEnumerator StartWhenReady() {

		LoadWeaponStats();
		LoadResources();
		// A weapon configured with zero or negative ammo still gets one use.
		_currentAmmo = DefaultAmmo;
		if(_currentAmmo <= 0) {
			_currentAmmo = 1;
		}

		// set hero layer based on hero number
		gameObject.layer = LayerMask.NameToLayer("Hero"+HeroNumber);

		// Campaign heroes wait until a level exists and no longer waits to begin; other modes
		// continue at once.
		if(FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign) {
			// wait until the level manager and current level are set before checking if we can start
			while(LevelManager.Instance.CurrentLevel == null || LevelManager.Instance.CurrentLevel.WaitingToBegin) {
				yield return null;
			}
		}

		if(TutorialManager.Instance.Tutorial == Tutorial.Generator || TutorialManager.Instance.Tutorial == Tutorial.AttackTower) {
			_disableHero = true;
		}

		// set up hero for eventing if it is a hero we control
		if(HeroNumber == FortressGameManager.Instance.MyNumber && !_disableHero) {

			// determine the offset for this hero's recharge HUD element
			int rechargeOffset = -30;
			// Only player 2 on the two-sided board gets the mirrored offset and the "Recharge2" HUD;
			// everyone else uses the serialized prefab at -30.
			if(FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch) {
				if(_heroNumber == 2) {
					rechargeOffset = 30;
					_rechargeHUD = Resources.Load("Recharge2") as GameObject;
				}
			}

			// Puts the bar 45 units above the hero and 30 units to its left, or to its right for
			// player 2. The bar follows the hero as its child.
			GameObject rechargeBar = (GameObject)Instantiate(_rechargeHUD, transform.position + new Vector3(rechargeOffset, 45, 1), Quaternion.Euler(new Vector3(0, 0, 0)));
			rechargeBar.GetComponent<HeroRechargeController>().Hero = this;
			rechargeBar.transform.parent = transform;
			
			// Unwiring first keeps a repeated start from adding the handlers twice.
			UnwireEvents();
			WireEvents();
		}

		// The hero starts armed with no towers; SetHero and Pickup then run side by side.
		_hasTowers = false;
		_heroActive = true;
		StartCoroutine(SetHero());
		StartCoroutine(Pickup());
	}
	
	/// <summary>
	/// Polls every frame until the HUD controller exists, then registers this hero with it.
	/// </summary>
	private IEnumerator SetHero() {
		while(GameHUDMenuController.Instance == null) {
			yield return null;
		}
		
		GameHUDMenuController.Instance.Hero = this;
	}
	
	/// <summary>
	/// In campaign, a running dialog disables input once. Nothing here turns it back on;
	/// SetHeroActive or Pickup does that.
	/// </summary>
	protected virtual void Update() {
		if(FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign) {
			if(DialogManager.Instance.IsRunningDialog) {
				if(_heroActive) {
					UnwireEvents();
					_heroActive = false;
				}
			}
		}
	}

	protected virtual void WireEvents() {

	}
	
	protected virtual void UnwireEvents() {

	}
	


	/// <summary>
	/// Shows the hero is distressed
	/// </summary>
	public void Distress() {
		PlayRandomVoiceEvent(_distressedSounds);
	}

	public void Excite() {
		PlayRandomVoiceEvent(_excitedSounds, 35f);
	}

	/// <summary>
	/// Limits emotions to _expressionsPerInterval per _expressionInterval seconds, spaced evenly.
	/// With an interval of 10 and 2 per interval, t=0 opens a window, the next is allowed from t=5,
	/// and t=7 is refused until t=10 opens a new window. Empty clips, a missing sprite or an
	/// expression already playing return at once.
	/// </summary>
	private void ExpressEmotion(string clip) {
		float curTime = Time.time;

		if(_sprite == null || clip == string.Empty || _expressingEmotion) {
			return;
		}

		if(_lastExpressionInterval + _expressionInterval <= curTime) {
			_expressionsThisInterval = 1;
			_lastExpressionInterval = curTime;
			StartCoroutine(Express(clip, false));
			return;
		}

		if(_expressionsThisInterval < _expressionsPerInterval) {
			if(_lastExpressionInterval + (_expressionInterval / _expressionsPerInterval) <= curTime) {
				_expressionsThisInterval++;
				StartCoroutine(Express(clip, false));
			}
		}
	}

	/// <summary>
	/// Does nothing during pickup or drop. A one-shot clip holds the flag for 1.5 s, then returns
	/// to the annoyed clip if the hero is annoyed; a looping clip clears the flag at once.
	/// </summary>
	protected IEnumerator Express(string clip, bool loop) {
		if(!_pickingUp && !_dropping) {
			_expressingEmotion = true;

			PlayAnimation(clip);

			if(!loop) {
				yield return new WaitForSeconds(1.5f);
				if(_isAnnoyed) {
					PlayAnimation(_annoyedClip);
				}
				_expressingEmotion = false;
			}
			else {
				_expressingEmotion = false;

				yield return null;
			}
		}

		yield return null;
	}
	
	/// <summary>
	/// Waits for any drop to finish, then plays the pickup clip and sound and advances the
	/// PickupWeapon tutorial step. For the local hero it rewires input, and it reactivates the hero
	/// only when _hasTowers is false. If a pickup is already held or running, only the particle and
	/// flags below apply.
	/// </summary>
	protected IEnumerator Pickup() {
		if(_disableHero)
			yield break;

		if(!_pickedUp && !_pickingUp) {
			_pickingUp = true;
			
			while(_dropping) {
				yield return new WaitForEndOfFrame();
			}

			PlayRandomVoiceEvent(_finishRechargingSounds);

			if(_primary) {
				PlayAnimation(_weaponPickup1);
				AudioController.Instance.PlayCachedSound(_weapon1PickupSound, 0.1f);
			} else {
				PlayAnimation(_weaponPickup2);
				AudioController.Instance.PlayCachedSound(_weapon2PickupSound, 0.1f);
			}
			
			if(TutorialManager.Instance.TutorialState == TutorialState.PickupWeapon) {
				StartCoroutine(TutorialManager.Instance.NextTutorialState());
			}

			if(HeroNumber == FortressGameManager.Instance.MyNumber) {
				UnwireEvents();
				if(!_hasTowers) {
					_heroActive = true;
					WireEvents();
				}
			}
		}
		
		if(_reloadParticlePrefab != null) {
			GameObject reloadParticle = Instantiate(_reloadParticlePrefab, transform.position, Quaternion.identity) as GameObject;
			// The reload particle removes itself after 5 s.
			Destroy(reloadParticle, 5f);
		}

		_pickingUp = false;
		_pickedUp = true;
	}
	
	/// <summary>
	/// Clears picked-up, then, unless a drop is already running: plays a voice line, resets the
	/// ability clock, unwires input, waits out a pickup, and plays the drop clip. It starts
	/// Cooldown when ammo is spent and leaves the hero inactive. With ammo left, SetHeroActive or a
	/// later Pickup reactivates it.
	/// </summary>
	protected IEnumerator Drop() {
		if(_disableHero)
			yield break;

		_pickedUp = false;
		
		if(!_dropping) {
			PlayRandomVoiceEvent(_startRechargingSounds);
			_dropping = true;
			UseAbility();
			UnwireEvents();
			
			while(_pickingUp) {
				yield return new WaitForEndOfFrame();
			}
			
			if(_primary) {
				PlayAnimation(_weaponDrop1);
			}
			else {
				PlayAnimation(_weaponDrop2);
			}
			
			if(_currentAmmo <= 0) {
				StartCoroutine(Cooldown());
			}
			
			_dropping = false;
			_heroActive = false;
		}
	}
	
	/// <summary>
	/// Play a clip on this hero's sprite
	/// </summary>
	/// <param name="clip">Clip.</param>
	public void PlayRemoteAnimation(string clip) {
		// Plays locally without the RPC route that PlayAnimation takes for the local multiplayer
		// hero, then schedules the return to idle.
		_sprite.Play(clip);
		
		StartCoroutine(WaitToIdle());
	}
	
	/// <summary>
	/// For the local hero in a multiplayer game, the clip goes only through RPCManager and is not
	/// played on the sprite here. Otherwise the clip restarts from frame 0 and the idle timer
	/// restarts. Both start and stop use the name string, because a coroutine can only be stopped
	/// by name when it was started by name.
	/// </summary>
	protected void PlayAnimation(string clip) {
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && _heroNumber == FortressGameManager.Instance.MyNumber) {
			RPCManager.Instance.PlayHeroAnimation(gameObject.name, clip);
		}
		else {
			_sprite.Play(clip);
			_sprite.PlayFromFrame(0);
			StopCoroutine("WaitToIdle");
			StartCoroutine("WaitToIdle");
		}
	}

	/// <summary>
	/// Idle and annoyed clips end the chain at once. Other clips wait their frame count over fps,
	/// plus 0.25 s unless the name contains att or Att; 24 frames at 12 fps waits 2.25 s. Then the
	/// armed idle plays if the hero is active and off cooldown, or holds or is picking up the
	/// weapon; otherwise the plain idle plays.
	/// </summary>
	private IEnumerator WaitToIdle() {
		float extraYield = 0;
		if(!_sprite.CurrentClip.name.Contains("idl") && 
		   !_sprite.CurrentClip.name.Contains("Idl") && 
		   _sprite.CurrentClip.name != _annoyedClip) {

			if(!_sprite.CurrentClip.name.Contains("att") && 
			   !_sprite.CurrentClip.name.Contains("Att")) {
				extraYield = .25f;
			}
			yield return new WaitForSeconds(_sprite.CurrentClip.frames.Length / _sprite.CurrentClip.fps + extraYield);

			if((_heroActive && !_onCoolDown) || _pickedUp || _pickingUp) {
				if(_primary) {
					PlayAnimation(_weaponIdle1);
				}
				else {
					PlayAnimation(_weaponIdle2);
				}
			}
			else {
				PlayAnimation(_idleClip);
			}
		}
	}

	/// <summary>
	/// Sets the hero active.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetHeroActive(bool active) {
		// Activation is refused during cooldown, because Cooldown calls Pickup itself. For the
		// local hero, activation rewires input and starts a pickup when the weapon is neither held
		// nor being picked up. Deactivation only clears the flag and leaves input wired.
		if(active && _onCoolDown) {
			return;
		}
		
		_heroActive = active;
		if(active && HeroNumber == FortressGameManager.Instance.MyNumber) {
			UnwireEvents();
			WireEvents();
			
			if(!_pickedUp && !_pickingUp && !IsOnCoolDown) {
				StartCoroutine(Pickup());
			}
		}
	}
	
	/// <summary>
	/// Drops the weapon
	/// </summary>
	public void DropWeapon() {
		// Drop is restarted by name, so only a Drop started by name can be stopped here.
		if(!_dropping) {
			StopCoroutine("Drop");
			StartCoroutine("Drop");
		}
	}
	
	/// <summary>
	/// Waits CoolDownTime in scaled time, refills ammo to DefaultAmmo and picks the weapon up
	/// again. SetHeroActive(true) is refused in the meantime.
	/// </summary>
	protected IEnumerator Cooldown() {
		_onCoolDown = true;
		yield return new WaitForSeconds(CoolDownTime);
		
		_currentAmmo = DefaultAmmo;
		_onCoolDown = false;
		
		StartCoroutine(Pickup());
	}
	
	public virtual void ButtonHit(Vector3 point) {}
	
	public virtual void BuildTowerAt(Vector3 point, Tile tile) {}
	
	/// <summary>
	/// Sets the flag when the controller reports more than one touch and clears it otherwise.
	/// </summary>
	protected virtual void MultiTouchHit(InteractionController.ICTouch[] touches) {
		if(InteractionController.Instance.CurrentNumberOfTouches > 1) {
			_multiTouch = true;
		}
		else {
			_multiTouch = false;
		}
	}
	
	protected virtual void MultiTouchEnd(InteractionController.ICTouch[] touches) {
		if(touches.Length > 1) {
			_multiTouch = false;
		}
	}

	/// <summary>
	/// This method is called when a player uses their hero
	/// </summary>
	protected void UseAbility() {
		
		_lastAbilityUseTime = Time.time;
		
		_isAnnoyed = false;
	}

	protected virtual void OnDestroy() {
		
		// Removing a handler that was never added has no effect on a C# event, so this order is
		// harmless.
		_interactionController.ScreenTouchesBeganEvent -= MultiTouchHit;
		_interactionController.ScreenTouchesEndedEvent -= MultiTouchEnd;

		UnwireEvents();
	}
	#endregion
	///////////////////////////////////////////////////////////////////
}
