/*
 * Runs the tentacle boss body, which takes no direct damage and advances a stage each time all of
 * its spawned tentacles are gone. Update polls the tentacle array, and ChangeStage plays a stage
 * animation, waits for it to finish, then fills the slots with two, four and finally five
 * tentacles. The _changingStage flag keeps Update from starting a second change while one is
 * running. Update also fires ink on a timer at a random tower. Once the third stage's tentacles
 * are gone, the body dies, slides while its death clip plays, and its OnDestroy removes any
 * tentacles that remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tentacleese : BossBase {
	[SerializeField] private GameObject _tentaclePrefab;
	[SerializeField] private GameObject _inkBallPrefab;
	[SerializeField] private string _idle;
	[SerializeField] private string _idleDamaged;
	[SerializeField] private string _idleMassiveDamage;
	[SerializeField] private string _rageDamaged;
	[SerializeField] private string _rageMassiveDamage;
	[SerializeField] private string _taunt;
	[SerializeField] private string _tauntDamaged;
	[SerializeField] private string _tauntMassiveDamage;
	[SerializeField] private float _deathSpeed;
	[SerializeField] private float[] _tentacleYPositions = new float[] {0, 0, 0, 0, 0};
	[SerializeField] private float _inkCooldown = 10.0f;
	[SerializeField] private float _inkInitialStartWait = 10.0f;
	[SerializeField]private string _laughSfx = "sfx_tentacleese_laugh";
	[SerializeField]private string _greatSfx = "sfx_tentacleese_great";
	[SerializeField]private string _rageSfx = "sfx_tentacleese_rage";
	[SerializeField] private string _musicOnStart = "Music_Riggs_Loop";
	/// <summary>
	/// Holds the time at which the next ink shot is due, not the time the last one fired.
	/// </summary>
	private float _timeLastInk;
	
	private int _stage;
	private bool _changingStage;
	
	private GameObject[] _tentacles;
	private GameObject[] _lanes;
	protected override void Start() {
		base.Start();
		AudioController.Instance.LoadSound(_laughSfx);
		AudioController.Instance.LoadSound(_greatSfx);
		AudioController.Instance.LoadSound(_rageSfx);
		_timeLastInk = Time.time + _inkInitialStartWait;
		_tentacles = new GameObject[5];
		_lanes = new GameObject[5];
		for (var i = 0; i < _lanes.Length; i++) {
			_lanes[i] = LaneManager.Instance.GetLaneByName("Lane" + (i+1)).gameObject;
		}

		StartCoroutine(WaitForStart());
	}
	
	private IEnumerator WaitForStart() {
		
		while (!LevelManager.Instance.LevelStarted)
		{
			yield return null;
		}
		
		AudioController.Instance.ThemeLoadAndPlay(_musicOnStart);
	}
	
	/// <summary>
	/// The cooldown is reset even when the picked tower is skipped for being outside the Tower
	/// layer or tagged Fortress, so a skipped pick still costs a full cooldown.
	/// </summary>
	private void ShootInk() {
		List<BaseTowerController> towers = GetAllTowers();
		
		if (towers.Count == 0) {
			return;
		}
		
		int randomIndex = UnityEngine.Random.Range(0, towers.Count);
		BaseTowerController target = towers[randomIndex];
		if (target.gameObject.layer == LayerMask.NameToLayer("Tower") && target.tag != "Fortress") {
			StartCoroutine(ShootInkBall(target));
		}
		
		_timeLastInk = Time.time + _inkCooldown;
	}
	
	private IEnumerator ShootInkBall(BaseTowerController targetTower) {
		var inkBall = Instantiate(_inkBallPrefab, transform.position, Quaternion.identity) as GameObject;
		var targetPosition = targetTower.transform.position;
		targetPosition.z = inkBall.transform.position.z;
		
		// diff is fixed at launch and scaled by deltaTime each frame, so the ball covers the whole
		// start-to-target distance in about one second whatever the range.
		var diff = targetPosition - inkBall.transform.position;
		
		// The ball stops once it is within 40 units of the target rather than at exact contact.
		while (Vector3.Distance(inkBall.transform.position, targetPosition) > 40)
		{
			inkBall.transform.position+= diff * Time.deltaTime;
			yield return null;
		}

		if (targetTower != null && targetTower.gameObject != null)
		{
			targetTower.Die(false);
			AudioController.Instance.PlayCachedSound(_laughSfx,0.1f);
		}

		Destroy(inkBall);
	}
	
	private void Update()
	{
		// At the start every slot is null, so the first Update already moves the boss from stage 0
		// to stage 1.
		if (!_changingStage && !CheckTentacles())
		{
			if (_stage < 3 )
			{
				StartCoroutine(ChangeStage());
			}
			else
			{
				_changingStage = true;
				Die();
			}
		}
		
		if (_timeLastInk < Time.time) {
			ShootInk();
		}

		// Adds the gap between the current z and -2, which pins z at -2 every frame.
		transform.position += new Vector3(0, 0, -2 - transform.position.z);
	}

	override public void ApplyDamage(float amountOfDamage, GameObject attacker) {
		//Do nothing, Tentacleese isn't damaged directly anymore.
	}

	private bool CheckTentacles()
	{
		var active = false;
		for (var i = 0; i < _tentacles.Length; i++)
		{
			// Destroyed Unity objects compare equal to null, so a tentacle that has died counts as
			// gone.
			if (_tentacles[i] != null)
			{
				return true;
			}
		}
		return active;
	}
	
	private IEnumerator ChangeStage()
	{
		_changingStage = true;
		_stage++;
		
		switch (_stage)
		{
		case 1:
			AudioController.Instance.PlayCachedSound(_greatSfx,3.0f);
			PlayAnimation(_taunt);
			break;
		case 2:
			PlayAnimation(_rageDamaged);
			AudioController.Instance.PlayCachedSound(_rageSfx,3.0f);
			break;
		case 3:
			PlayAnimation(_rageMassiveDamage);
			AudioController.Instance.PlayCachedSound(_rageSfx,3.0f);
			break;
		}
		
		// Waits for one full play of whichever stage clip was just started before any tentacles
		// spawn.
		yield return new WaitForSeconds(_animatedSprite.CurrentClip.frames.Length / _animatedSprite.CurrentClip.fps);
		
		// The checks are cumulative: stage 2 also passes the stage > 0 test and refills slots 0
		// and 1, and the last PlayAnimation call decides which idle clip stays on.
		if (_stage > 0)
		{
			_tentacles[0] = Instantiate(_tentaclePrefab) as GameObject;
			_tentacles[1] = Instantiate(_tentaclePrefab) as GameObject;
			
			PlayAnimation(_idle);
		}
		
		if (_stage > 1)
		{
			_tentacles[2] = Instantiate(_tentaclePrefab) as GameObject;
			_tentacles[3] = Instantiate(_tentaclePrefab) as GameObject;
			
			PlayAnimation(_idleDamaged);
		}
		
		if (_stage > 2)
		{
			_tentacles[4] = Instantiate(_tentaclePrefab) as GameObject;
			PlayAnimation(_idleMassiveDamage);
		}

		for (var i = 0; i < _tentacles.Length; i++) {
			if (_tentacles[i] != null) {
				// Each tentacle spawns at the prefab's own position and is then shifted by the Y
				// offset for its slot.
				_tentacles[i].transform.position += new Vector3(0.0f, _tentacleYPositions[i], 0.0f);
				_tentacles[i].name = "Tentacle" + (i+1);
			}
		}

		_changingStage = false;
	}

	override protected void Die()
	{
		GameAchievementManager.Instance.AwardAchievement("F05", 0f, false);
		StartCoroutine(Death());
		base.Die();
	}

	private IEnumerator Death() {
		AudioController.Instance.PlayCachedSound(_rageSfx,3.0f);
		PlayAnimation(_rageMassiveDamage);
		// Started by name so that the StopCoroutine(string) call below can end this endless loop.
		StartCoroutine("DeathMove");
		yield return new WaitForSeconds(_animatedSprite.CurrentClip.frames.Length / _animatedSprite.CurrentClip.fps);
		StopCoroutine("DeathMove");
		if (gameObject != null) {
			Destroy(gameObject);
		}
	}
	
	private IEnumerator DeathMove() {
		while (true)
		{
			transform.position += new Vector3(_deathSpeed * Time.deltaTime, 0, 0);
			yield return null;
		}
	}
	
	override protected void OnDestroy() {
		base.OnDestroy();
		for (var i = 0; i < _tentacles.Length; i++)
		{
			if (_tentacles[i] != null)
			{
				Destroy(_tentacles[i]);
			}
		}
	}
	
	
	public IEnumerator Taunt() {
		
		if (_isDead)
		{
			yield break;
		}
		
		// At stage 0 no case matches, so the wait below uses whatever clip is already playing and
		// nothing changes.
		switch (_stage)
		{
		case 1:
			PlayAnimation(_taunt);
			break;
		case 2:
			PlayAnimation(_tauntDamaged);
			break;
		case 3:
			PlayAnimation(_tauntMassiveDamage);
			break;
		}
		
		
		yield return new WaitForSeconds(_animatedSprite.CurrentClip.frames.Length / _animatedSprite.CurrentClip.fps);
		
		switch (_stage)
		{
		case 1:
			PlayAnimation(_idle);
			break;
		case 2:
			PlayAnimation(_idleDamaged);
			break;
		case 3:
			PlayAnimation(_idleMassiveDamage);
			break;
		}
	}
}
