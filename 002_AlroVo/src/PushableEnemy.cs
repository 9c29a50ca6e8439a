/*
 * Drives an enemy that stays still until pushed, such as a rock. Its pushers are kept in Pusher.
 * Each Update, unless the freeze consumable is active, Move drops destroyed pushers, sets speed
 * from how many remain, starts the push clip and a following particle, and moves; with no pushers
 * left it goes back to the still clip. On trigger contact it destroys towers, and when tagged Rock
 * it also kills enemies met in its first frames and utility towers in its lane or the one below. A
 * Rock tied to a siege tower whose premium talent is on explodes when it dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PushableEnemy : EnemyBase {
    /// <summary>
    /// True for a short window after spawn; set in Start and cleared by DisableFirstTrigger.
    /// </summary>
    private bool _firstTrigger;
    private List<GameObject> _pusher = new List<GameObject>();
    private bool _isRolling;
    private GameObject _pushParticle;
    
    [SerializeField]
    private string _stillClip;
    [SerializeField]
    private string _pushClip;
    [SerializeField]
    private bool _shouldBeGrabbedByGenerator;
    [SerializeField]
    private float _rotateSpeed = 1;
    [SerializeField]
    private bool _shouldRotateWhilePushed;
    [SerializeField]
    private GameObject _pushParticlePrefab;
    [SerializeField]
    private Vector3 _pushParticleOffset;
	[SerializeField]
	private GameObject _dropShadow;
    [SerializeField]
	private string _sfxPush;


    [SerializeField]
    private float _sfxPushCooldown = 3;
    
    public bool HasSiegeTower { get; set; }
    public SiegeTowerController SiegeTower { get; set; }
    
    protected override void LoadSounds() {
        base.LoadSounds();
        AudioController.Instance.LoadSound(_sfxPush);
    }

    protected override void Start() {
        HasSiegeTower = false;
        base.Start();
        if (_sprite != null) {
            _sprite.Play(_stillClip);
        }
        _firstTrigger = true;
        // An enemy travelling right is turned 180 degrees about y, and the particle offset is
        // shifted 60 units on x to match.
        if (!IsTravelingLeft) {
            transform.eulerAngles = new Vector3(0, 180, 0);
            _pushParticleOffset -= new Vector3(60, 0, 0);
        }
    }

    public List<GameObject> Pusher {
        get { return _pusher; }
        set { _pusher = value; }
    }

    protected override void Update() {
        _sprite.paused = FortressGameManager.Instance.EnemyFreezeConsumableIsActive;
        if (!FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
        {
            Move();
            if (_firstTrigger) {
                // Each Update while the flag is still set starts another timer; the first one to
                // finish clears it.
                StartCoroutine(DisableFirstTrigger());
            }
            if (_isRolling && _shouldRotateWhilePushed) {
                Vector3 rotate = _sprite.transform.rotation.eulerAngles;
                rotate.z += _rotateSpeed;
                _sprite.transform.rotation = Quaternion.Euler(rotate);
            }
        }
    }

    private IEnumerator DisableFirstTrigger() {
        // About four frames at the current frame time.
        yield return new WaitForSeconds(Time.deltaTime * 4);
        _firstTrigger = false;
    }

    protected override void Move() {
        RemovePusher();
        if (Pusher.Count > 0) {
            if (!_isOnTreadmill) {
                // Speed grows with the log of the pusher count: one pusher gives (0 + 1) * 5 = 5
                // and ten give (1 + 1) * 5 = 10. Speed is left alone while on a treadmill.
                float _count = Mathf.Log10(Pusher.Count) + 1;
                _currentSpeed = _count * 5;
            }
            if (Pusher.Count > 0) {
                // The push clip and the particle start only on the change from still to rolling,
                // so they are not restarted every frame.
                if (_sprite != null && !_isRolling) {
                    _sprite.Play(_pushClip);
                    
                    _isRolling = true;
                    if (_pushParticlePrefab != null) {
                        _pushParticle = Instantiate(_pushParticlePrefab, transform.position + _pushParticleOffset, transform.rotation) as GameObject;
                        PushParticle _push = _pushParticle.GetComponent<PushParticle>();
                        _push.Parent = this;
                        _push.Offset = _pushParticleOffset;
                    }
                    
                    
                }
                AudioController.Instance.PlayCachedSound(_sfxPush, _sfxPushCooldown);
                base.Move();
            }
        }
        else if (_sprite != null) {
            _sprite.Play(_stillClip);
            _isRolling = false;
            if (_pushParticle != null) {
                Destroy(_pushParticle);
            }
        }		
    }

    private void RemovePusher() {
        if (Pusher.Count > 0) {
            // Destroyed pushers compare equal to null in Unity, so they are removed before the
            // count is read.
            if (Pusher.Contains(null)) {
                Pusher.RemoveAll(pusher => pusher == null);
            }
        }
    }

    public override void Grab(GeneratorTowerController generator) {
        if (_shouldBeGrabbedByGenerator) {
            base.Grab(generator);
        }
    }

    public override void Drop() {
        if (_shouldBeGrabbedByGenerator) {
            // Clearing the pushers on drop leaves the enemy still until it is pushed again.
            Pusher.Clear();
            base.Drop();
        }
    }

    public void OnCollision(Collision other) {
    }
	
	public override void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("Tower"))
		{
			BaseTowerController tower = FortressGameManager.Instance.GetTowerComponent(other.name);
			if (tower != null && tower.tag != "Fortress")
			{
				// A non-Rock destroys any such tower; a Rock destroys only one in its own lane or
				// the lane below.
				if(tag != "Rock" || tower.BaseTile.CurrentLane == Lane ||
				   tower.BaseTile.CurrentLane == Lane.GetLaneBelow())
					{
						tower.Die(false);
						// During the first-trigger window, touching a generator also kills the
						// huggable it holds by dealing damage equal to that huggable's current
						// health.
						if (_firstTrigger && other.gameObject.tag == "Generator") {
							GameObject huggedHuggable = other.gameObject.GetComponent<GeneratorTowerController>().HuggedHuggable;
							if (huggedHuggable != null) {
								EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(huggedHuggable.name);
								enemy.ApplyDamage(enemy.CurrentHealth);
							}
						}
					}
				}
			}
		
		if(tag == "Rock")
		{
			// A Rock kills enemies on the EnemyLeft or EnemyRight layer only during the
			// first-trigger window.
			if(_firstTrigger)
			{
				if(other.gameObject.layer == LayerMask.NameToLayer("EnemyLeft") 
				   || other.gameObject.layer == LayerMask.NameToLayer("EnemyRight"))
				{
					EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
					if(enemy != null)
					{
						enemy.ApplyDamage(enemy.CurrentHealth);
					}
				}
			}
			if(other.gameObject.layer == LayerMask.NameToLayer("Utility"))
			{
				if(other.gameObject.tag == "SexyTower" || other.gameObject.tag == "Treadmil")
				{
					BaseTowerController tower =  FortressGameManager.Instance.GetTowerComponent(other.name);
					// Treadmills with the premium talent survive; any other SexyTower or Treadmil
					// object dies if it is in the Rock's lane or the one below.
					if(!(tower is TreadmilController) || !tower.PremiumTalentEnabled)
					{
						if(tower.BaseTile.CurrentLane == Lane ||
						tower.BaseTile.CurrentLane == Lane.GetLaneBelow())
						{
							tower.Die(false);
						}
					}
				}
			}
		}
		else if(other.gameObject.layer == LayerMask.NameToLayer("Utility") && 
		        other.gameObject.tag == "SexyTower")
		{
	   		// A non-Rock destroys a SexyTower in any lane.
	   		FortressGameManager.Instance.GetTowerComponent(other.name).Die(false);
		}
	}
	
    public override void Die() {
        if (tag == "Rock" && HasSiegeTower && SiegeTower.PremiumTalentEnabled) {
            var _explosion = Resources.Load("Explosion") as GameObject;

            var _explosionObject = Instantiate(_explosion, transform.position, Quaternion.identity) as GameObject;
            _explosionObject.GetComponent<ExplosionController>().EnemyLayer = LayerMask.LayerToName(gameObject.layer);
        }
        base.Die();
    }
}
