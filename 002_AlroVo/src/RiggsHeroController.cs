using UnityEngine;
using System.Collections;
using SkyVuEngine.Core.Enums;
/// <summary>
/// hero specific controller
/// </summary>
public class RiggsHeroController : HeroBase
{
    private bool _isFiring;

    private bool _usingMinigun;

    [SerializeField]
    private string _laserProjectilePrefab;

    [SerializeField]
    private string _laserExplosionPrefab;
    //Premium Talent
    [SerializeField]
    private string _premiumLaserExplosionPrefab;

    [SerializeField]
    private string _minigunProjectilePrefab;

    [SerializeField]
    private Transform _minigunTip;

    [SerializeField]
    private Transform _laserTip;

    private ReticleController _reticleController;

    [SerializeField]
    private string _reticlePrefabName = "RiggsReticle";

    public InteractionController Interaction { set { _interactionController = value; } }

    private GameObject _enemy;

    [SerializeField]
    private float _minigunDelay = 1;
    private bool _canFireMinigun;

    /// <summary>
    /// shoots laser if we hit a monkey, uses minigun if we hit the ground
    /// </summary>
    /// <param name="point"></param>
    public override void ButtonHit(Vector3 point)
    {
        //already firing, multi is ok
        if (_heroActive && _currentAmmo > 0 && !_isFiring)
        {
            //reset our enemy prior ot firing
            _enemy = null;

            //offset for network version
            if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
            {
                point += new Vector3(0, 0, 1.1f);
            }


            //shoot ray into 3D 
            Vector3 rayOrigin = point;
            rayOrigin.z -= 1000;
            Ray ray = new Ray(rayOrigin, new Vector3(0, 0, 1));

            RaycastHit hit;

            //can't hit our own heroes
            int layerMask = 1 << LayerMask.NameToLayer("Monkey");

            //check to see if ray hit anything
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                if(_primary)
                {
                    //start tutorial state
                    if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }

                    StopCoroutine("MinigunAnimation");
                    // Removing the handler before adding it keeps exactly one subscription however
                    // many times this runs.
                    _interactionController.CastTileTouchMovedEvent -= MinigunMoved;
                    _interactionController.CastTileTouchMovedEvent += MinigunMoved;
                }
                return;
            }

            //can't fire directly at the ground, but have to ray cast the tiles
            layerMask = 1 << LayerMask.NameToLayer(EnemyLayer);

            //check to see if ray hit anything
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                if (Primary)
                {
                    //start tutorial state
                    if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }
                    
                    _enemy = hit.collider.gameObject;
                    // The cooldown sets _isFiring synchronously, which blocks further ButtonHit
                    // calls for _weapon1FireRate seconds.
                    StartCoroutine(MinigunCoolDown());
                    StartCoroutine(FireMiniGun(hit));
                }
                else
                {
                    if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }

                    StartCoroutine(FireLaser(hit));
                }
            }
            else
            {
                //cast a ray to see if we hit a tile instead
                ray = new Ray(point + new Vector3(0,0,10), new Vector3(0, 0, -1));

                //can't fire directly at the ground, but have to ray cast the tiles
                layerMask = 1 << LayerMask.NameToLayer("Tile");

                //check to see if ray hit anything
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }

                    if (_primary)
                    {
                        StartCoroutine(MinigunCoolDown());
                        StartCoroutine(FireMiniGun(hit));
                    }
                    else
                    {
                        StartCoroutine(FireLaser(hit));
                    }

                }


            }
        }
    }

    /// <summary>
    /// pass on to parent class the projectiles and explosions for firing lasers
    /// </summary>
    protected override void LoadResources()
    {
        base.LoadResources();

        if (Primary)
        {
            Resources.Load(_minigunProjectilePrefab);
            // The reticle is created only for the primary (minigun) setup, so FireMiniGun depends
            // on LoadResources having run with Primary set.
            GameObject reticle = Instantiate(Resources.Load(_reticlePrefabName) as GameObject) as GameObject;
            _reticleController = reticle.GetComponent<ReticleController>();
        }
        else
        {
            Resources.Load(_laserExplosionPrefab);
            Resources.Load(_laserProjectilePrefab);
        }
    }

    /// <summary>
    /// fire the laser projectile, when they hit, they take damage
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    private IEnumerator FireLaser(RaycastHit hit)
    {
        _isFiring = true;

        yield return new WaitForEndOfFrame();

        //dont allow multitouch combos 
        bool multiTouch = _multiTouch;
        yield return null;
        yield return null;
        if (multiTouch || _multiTouch)
        {
            _isFiring = false;
            yield break;
        }

        while (_pickingUp)
        {
            yield return new WaitForEndOfFrame();
        }

        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(hit.collider.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(hit.collider.name);

        PlayAnimation(_attackClip2);

        if (_weapon2Sounds.Count > 0)
        {
            AudioController.Instance.PlayCachedSound(_weapon2Sounds[0], 0.2f);
        }

        yield return new WaitForSeconds((float)0.1);

        object[] data = new object[] { _laserTip.position, hit.transform.position };
        PhotonNetwork.Instantiate(_laserProjectilePrefab, _laserTip.position, transform.rotation, 0, data);

        yield return new WaitForSeconds((float)0.1);

        // The laser explosion spawns only when _towerSpecial5 > 0, and that value is passed as its
        // data.
        if(_towerSpecial5 > 0)
        {
            if (_premiumTalentEnabled)
            {
                //do the aoe
                PhotonNetwork.Instantiate(_premiumLaserExplosionPrefab, hit.transform.position, hit.transform.rotation, 0, new object[] { EnemyLayer, _towerSpecial5 });
            }
            else
            {
                PhotonNetwork.Instantiate(_laserExplosionPrefab, hit.transform.position, hit.transform.rotation, 0, new object[] { EnemyLayer, _towerSpecial5 });
            }
        }
        

        if (enemy != null)
        {
            //regular non-special weapons of riggs still do normal damage, this is above and beyond
            enemy.ApplyDamage(Damage);
        }
        if (boss != null)
        {
            boss.ApplyDamage(Damage, gameObject);
        }

        //check ammo
        _currentAmmo--;

        UseAbility();

        yield return new WaitForSeconds((float)0.2);

        //drop if we have run out of ammo
        if (_currentAmmo <= 0)
        {
            StartCoroutine(Drop());
        }

        _isFiring = false;

        yield break;

    }

    /// <summary>
    /// fire the bullets for the minigui, this is a spray, it has to end to start again
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    private IEnumerator FireMiniGun(RaycastHit hit)
    {
      

        // Shots are refused until the press has been held for _minigunDelay seconds, through
        // WaitToAllowMinigun, and again after release.
        if (!_canFireMinigun)
        {
            yield break;
        }
        

        yield return new WaitForEndOfFrame();

        //dont allow multitouch combos 
        bool multiTouch = _multiTouch;
        yield return null;
        yield return null;
        if (multiTouch || _multiTouch)
        {
            yield break;
        }
        EnemyBase enemy = null;
        BossBase boss = null;

        while(_pickingUp)
        {
            yield return new WaitForEndOfFrame();
        }

        //looking for a target
        if (hit.collider != null)
        {
            //could be enemy or boss not sure
            enemy = FortressGameManager.Instance.GetEnemyComponent(hit.collider.name);
            boss = FortressGameManager.Instance.GetBossComponent(hit.collider.name);
        }

        if (_weapon1Sounds.Count > 0)
        {
            AudioController.Instance.PlayCachedSound(_weapon1Sounds[0], 0.2f);
        }

        bool canShoot = false;

        //ensure we have an enemy here
        if (enemy != null)
        {
            //dont want to fire a weapon at a non valid target
            canShoot = !(enemy.IsGrabbed || enemy.IsDead);
        }
        if (boss != null)
        {
            canShoot = true;
        }

        Vector3 position = hit.point;
        // The reticle is placed 4 units in front of the hero on z: 1 here plus 3 below.
        position.z = transform.position.z - 1.0f;

        object[] data = new object[] { _minigunTip.position, hit.point };

        position.z -= 3.0f;

        //set the reticles position to the bullets target
        _reticleController.Target = position;

        PhotonNetwork.Instantiate(_minigunProjectilePrefab, _minigunTip.position, transform.rotation, 0, data);

        if (canShoot)
        {
                      //do the damage based on game type
            if (enemy != null)
            {
                //send damage across to other players 
                if (enemy.CurrentHealth > Damage)
                {
                    if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
                    {
                        RPCManager.Instance.DamageEnemy(enemy.name, Damage);
                    }
                    else
                    {
                        enemy.ApplyDamage(Damage);
                    }

                    //apply tower special 
                    if (_towerSpecial1 > 0 && !enemy.IsStunned)
                    {
                        if(Random.Range(0, 100) <= _towerSpecial1)
                        {
                            enemy.Stun(gameObject, _towerSpecial2);
                        }
                        
                    }

                    //handle knockback premium talent
                    if(_premiumTalentEnabled)
                    {
                        // The knockback roll uses _towerSpecial3 as its percent, inclusive like
                        // the other rolls, and _towerSpecial4 as the knockback amount.
                        if(Random.Range(0, 100) <= _towerSpecial3)
                        {
                            enemy.KnockBack(_towerSpecial4);
                        }
                    }
                }
                else
                {
                    //if we are going to die send network instruction to sync client state
                    if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
                    {
                        RPCManager.Instance.HeadshotEnemy(enemy.name);
                    }
                    else
                    {
                        enemy.Headshot();
                    }
                }
            }
            else if (boss != null)
            {
                boss.ApplyDamage(Damage, gameObject);
            }

        }

        //check ammo
        _currentAmmo--;

        UseAbility();

     

        //drop if we have run out of ammo
        if (_currentAmmo <= 0 && !_dropping)
        {
            StopCoroutine("Drop");
            StartCoroutine("Drop");
        }
        

    }

    /// <summary>
    /// above is confusing as hell to follow, i forgot that submitting a new touch was a lose lose, if you used 1 finger, you
    /// could not submit a lesser finger, if we were using 2 fingers, we could not submit any other fingers, you HAD to submit
    /// exactly what evers fingers you were using prior. This was problematic, so i am using the below to target the shooting
    /// </summary>
    private void MinigunPressDown(Vector3 point, Tile tile)
    {
        StartCoroutine("WaitToAllowMinigun");
    }

    IEnumerator WaitToAllowMinigun()
    {
        yield return new WaitForSeconds(_minigunDelay);

        _canFireMinigun = true;
    }

    private void MinigunPressUp(Vector3 point, Tile tile)
    {
        // Releasing cancels a pending arm, so a tap shorter than _minigunDelay never enables the
        // minigun.
        StopCoroutine("WaitToAllowMinigun");
        _canFireMinigun = false;
    }

    /// <summary>
    /// the minigun is only applied to the tile under the background
    /// </summary>
    /// <param name="point"></param>
    /// <param name="tile"></param>
    private void MinigunBegin(Vector3 point, Tile tile)
    {
        //we did not hit the tile, and we are not holding an enemy, return
        if (tile == null && _enemy == null)
        {
            return;
        }

        //ensure we havent touched anything else
        Ray ray = new Ray(point - new Vector3(0, 0, 1000), new Vector3(0, 0, 1));

        RaycastHit hit;

        //can't hit our own heroes
        int layerMask = 1 << LayerMask.NameToLayer("Monkey");
        

        //we hit a monkey, stop, but subscribe
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            _interactionController.CastTileTouchMovedEvent -= MinigunMoved;
            _interactionController.CastTileTouchMovedEvent += MinigunMoved;
            return;
        }

        //started the minigun
        _usingMinigun = true;

        StartCoroutine("MinigunAnimation");
        
    }

    /// <summary>
    /// here in case we move past the background, just shoot when user moves onto floor
    /// </summary>
    /// <param name="point"></param>
    /// <param name="tile"></param>
    private void MinigunMoved(Vector3 point, Tile tile)
    {
        // This is a one-shot handler: it unsubscribes itself, and MinigunBegin may subscribe it
        // again on a monkey hit.
        _interactionController.CastTileTouchMovedEvent -= MinigunMoved;

        MinigunBegin(point, tile);
    }

    /// <summary>
    /// animation runs when user holds minigun, ends when user let's go
    /// </summary>
    /// <returns></returns>
    private IEnumerator MinigunAnimation()
    {
        while (_usingMinigun && _heroActive)
        {
            PlayAnimation(_attackClip1);

            // Both values are assumed numeric; if they are integers, the division truncates, for
            // example 7 frames at 12 fps gives 0 and the loop repeats every frame.
            yield return new WaitForSeconds(_sprite.CurrentClip.frames.Length / _sprite.CurrentClip.fps);
        }

    }

    /// <summary>
    /// slow the rate of fire of the minigun
    /// </summary>
    /// <returns></returns>
    private IEnumerator MinigunCoolDown()
    {
        // The minigun fire rate is enforced only through _isFiring, not inside FireMiniGun.
        _isFiring = true;
        yield return new WaitForSeconds(_weapon1FireRate);
        _isFiring = false;
    }

    /// <summary>
    /// ends the minigun if we attempted to use it, this shouldnt really happen, but do this anyways
    /// </summary>
    /// <param name="point"></param>
    /// <param name="tile"></param>
    private void MinigunEnd(Vector3 point, Tile tile)
    {
        _usingMinigun = false;
        StopCoroutine("MinigunAnimation");
    }

    protected override void WireEvents()
    {
        if (!Primary)
        {
            _interactionController.CastTouchBeganEvent += ButtonHit;
        }
        else
        {
            _interactionController.CastTileTouchBeganEvent -= MinigunPressDown;
            _interactionController.CastTileTouchBeganEvent += MinigunPressDown;
            _interactionController.CastTileTouchEndedEvent -= MinigunPressUp;
            _interactionController.CastTileTouchEndedEvent += MinigunPressUp;
            _interactionController.CastTileTouchBeganEvent += MinigunBegin;
            // The minigun fires through touch-moved events, so holding and dragging produces
            // continuous shots limited by MinigunCoolDown.
            _interactionController.CastTouchMovedEvent += ButtonHit;

            // putting this into minigun had problems where it wasn't enabling, so i put it back in, because
            // it doesn't hurt anything
            if (_usingMinigun)
            {
                StartCoroutine("MinigunAnimation"); 
            }
            else
            {
                _interactionController.CastTileTouchEndedEvent -= MinigunEnd;
                _interactionController.CastTileTouchEndedEvent += MinigunEnd;
            }
            
        }
    }

    protected override void UnwireEvents()
    {
        if (!Primary)
        {
            _interactionController.CastTouchBeganEvent -= ButtonHit;
        }
        else
        {
            _interactionController.CastTileTouchBeganEvent -= MinigunPressDown;
            _interactionController.CastTileTouchEndedEvent -= MinigunPressUp;
            // Calling this directly clears _canFireMinigun and any pending arm, so a re-enabled
            // hero has to be held down again.
            MinigunPressUp(Vector3.zero, null);
            _interactionController.CastTileTouchBeganEvent -= MinigunBegin;
            _interactionController.CastTouchMovedEvent -= ButtonHit;
        }
    }

    /// <summary>
    /// This unsubscribes every handler regardless of Primary; removing a handler that was never
    /// added has no effect.
    /// </summary>
    protected override void OnDestroy()
    {
        _interactionController.CastTouchBeganEvent -= ButtonHit;
        _interactionController.CastTileTouchEndedEvent -= MinigunEnd;
        _interactionController.CastTileTouchBeganEvent -= MinigunBegin;
        _interactionController.CastTouchMovedEvent -= ButtonHit;

        base.OnDestroy();
    }
}
