using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;

/// <summary>
/// hero specific controller
/// </summary>
public class OliverRifle : HeroBase
{
    [SerializeField]
    private string _rifleProjectilePrefab;

    [SerializeField]
    private string _katanaProjectilePrefab;

    [SerializeField]
    private string _katanaExplosionPrefab;
    [SerializeField]
    private string _katanaExplosionPremiumPrefab;

    [SerializeField]
    private string _bloodthirstParticlePrefab;

    [SerializeField]
    private string _bloodthirstTextPrefab;

    private int _bloodBladeStacks = 0;

    private bool _isShooting;

    private ParticleSystem _bloodThirstParticle;
    private TextMesh[] _bloodthirstTextmeshes;

    public InteractionController Interaction { set { _interactionController = value; } }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// load the needed hero prefabs prior to use for smoother gameplay
    /// </summary>
    protected override void LoadResources()
    {
        
        base.LoadResources();

     

        if (Primary)
        {
            Resources.Load(_rifleProjectilePrefab);
        }
        else
        {
            Resources.Load(_katanaExplosionPrefab);
            Resources.Load(_katanaProjectilePrefab);
            if (_premiumTalentEnabled)
            {
                Resources.Load(_katanaExplosionPremiumPrefab);
            }

            if(_towerSpecial1 > 0)
            {
                Object bloodthirstOb = Resources.Load(_bloodthirstParticlePrefab);
                GameObject bloodthirstGo = Instantiate(bloodthirstOb, transform.position, Quaternion.identity) as GameObject;
                _bloodThirstParticle = bloodthirstGo.GetComponentInChildren<ParticleSystem>();

                Object bloodthirstTextOb = Resources.Load(_bloodthirstTextPrefab);
                GameObject bloodthirstTextGo = Instantiate(bloodthirstTextOb, transform.position, Quaternion.identity) as GameObject;
                _bloodthirstTextmeshes = bloodthirstTextGo.GetComponentsInChildren<TextMesh>();

                bloodthirstGo.transform.parent = transform;
                bloodthirstTextGo.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// send a ray cast where user has touched once we receive confirmation,
    /// this is a single hit hero, we do damage and kill them in a style unique to this hero.
    /// </summary>
    /// <param name="point"></param>
    public override void ButtonHit(Vector3 point)
    {
        if (_heroActive && _currentAmmo > 0)
        {
            //offset for rts version
            if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer)
            {
                // Real-time strategy mode shifts the touch point 1.1 along z before the ray is
                // built.
                point += new Vector3(0, 0, 1.1f);
            }
            //shoot ray into 3D space
            Vector3 rayOrigin = point;
            rayOrigin.z -= 1000;
            Ray ray = new Ray(rayOrigin, new Vector3(0, 0, 1));
            Debug.DrawRay(transform.position, Vector3.Normalize(point - transform.position));

            RaycastHit hit;
            int layerMask = 1 << LayerMask.NameToLayer(EnemyLayer);

            //check to see if ray hit anything
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                // A touch that lands while a shot is still in progress is dropped rather than
                // queued.
                if(!_isShooting)
                {
                    //either fire the rifle or fire the katana
                    if (_primary)
                    {
                        if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                        {
                            StartCoroutine(TutorialManager.Instance.NextTutorialState());
                        }
                        // Stopping by name only affects coroutines started by name, so this does
                        // not stop the FireRifle started below by reference.
                        StopCoroutine("FireRifle");
                        StartCoroutine(FireRifle(hit));
                    }
                    else
                    {
                        if (TutorialManager.Instance.TutorialState == TutorialState.UseWeapon)
                        {
                            StartCoroutine(TutorialManager.Instance.NextTutorialState());
                        }
                        StopCoroutine("FireKatana");
                        StartCoroutine(FireKatana(hit));
                    }
                }
            }
        }
    }

    /// <summary>
    /// do the firing and the doing the enemy damage for Oliver's primary attack.
    /// In this case it's the rifle. 
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    private IEnumerator FireRifle(RaycastHit hit)
    {
        // Set before the first yield so that touches arriving during the multitouch check frames
        // are already refused.
        _isShooting = true;

        yield return new WaitForEndOfFrame();

        //dont allow multitouch combos 
        bool multiTouch = _multiTouch;
        yield return null;
        yield return null;
        if (multiTouch || _multiTouch)
        {
            _isShooting = false;
            yield break;
        }

        // Firing waits for any pickup in progress to finish before the target is resolved.
        while(_pickingUp)
        {
            yield return new WaitForEndOfFrame();
        }

        //could be enemy or boss not sure
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(hit.collider.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(hit.collider.name);

        //what we are actually firing at
        GameObject go = null;

        bool canShoot = false;

        //ensure we have an enemy here
        if (enemy != null)
        {
            //dont want to fire a weapon at a non valid target
            canShoot = !(enemy.IsGrabbed || enemy.IsDead);
            go = enemy.gameObject;
        }
        if (boss != null)
        {
            // A boss is always a valid target, even if an enemy with the same name was grabbed or
            // dead.
            canShoot = true;
            go = boss.gameObject;
        }

        //if we touched the enemy setup for shooting
        if (canShoot && go != null)
        {

            //oliver animation
            PlayAnimation(_attackClip1);

            // This short delay lets the attack animation start before the projectile and the
            // damage.
            yield return new WaitForSeconds(0.1f);

            // The projectile reads these as its start and end positions from its instantiation
            // data.
            object[] data = new object[] { transform.position, go.transform.position };

            if (_weapon1Sounds.Count > 0)
            {
                int index = Random.Range(0, _weapon1Sounds.Count);
                AudioController.Instance.PlayCachedSound(_weapon1Sounds[index], 0.1f);
            }

            PhotonNetwork.Instantiate(_rifleProjectilePrefab, transform.position, transform.rotation, 0, data);

            float damage = Damage;

            if (_premiumTalentEnabled)
            {
                //do we get a crit shot?
                if (Random.Range(0, 100) <= _towerSpecial5)
                {
                    damage = damage * 2;
                }
            }

            //do the damage based on game type
            if (enemy != null)
            {
                //send damage across to other players 
                if (enemy.CurrentHealth > damage)
                {
                    if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
                    {
                        RPCManager.Instance.DamageEnemy(enemy.name, damage);
                    }
                    else
                    {
                        enemy.ApplyDamage(damage);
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
                // Bosses take damage locally only; no network call is made here.
                boss.ApplyDamage(damage, gameObject);
            }

            //check ammo
            
            if (_towerSpecial4 > 0)
            {
                //do we get a free ammo back?
                if(Random.Range(0, 100) <= _towerSpecial4)
                {
                    _currentAmmo++;
                }
            }
            
            _currentAmmo--;

            UseAbility();

            // _isShooting stays true for this pause, which caps the rifle at about one shot per
            // second.
            yield return new WaitForSeconds(0.9f);

            //drop if we have run out of ammo
            if (_currentAmmo <= 0)
            {
                // Drop is started by name so that StopCoroutine("Drop") elsewhere can cancel it.
                StopCoroutine("Drop");
                StartCoroutine("Drop");
            }
            
        }

        _isShooting = false;

        yield break;
    }

    /// <summary>
    /// do the firing for oliver's secondary ability, which is the lightning katana
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    private IEnumerator FireKatana(RaycastHit hit)
    {
        _isShooting = true;

        yield return new WaitForEndOfFrame();

        //dont allow multitouch combos 
        bool multiTouch = _multiTouch;
        yield return null;
        yield return null;
        if (multiTouch || _multiTouch)
        {
            _isShooting = false;
            yield break;
        }

        while (_pickingUp)
        {
            yield return new WaitForEndOfFrame();
        }

        //oliver animation
        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
        {
            RPCManager.Instance.PlayHeroAnimation(name, _attackClip2);
        }
        else
        {
            PlayAnimation(_attackClip2);
        }

        //do the ability
        UseAbility();

        // Unlike the rifle, the katana has no enemy validity check; it fires at whatever the ray
        // hit on the enemy layer.
        object[] data = new object[] { transform.position, hit.transform.position };

        float damage = Damage;

        // The katana empties all ammo in one strike and always ends in a Drop below.
        _currentAmmo = 0;

        //handle premium talent bloodthirst
        if(_towerSpecial1 > 0)
        {
            if(_bloodBladeStacks > 0)
            {
                // The bonus uses the stacks held before this strike. For example, with
                // _towerSpecial3 = 5 and 2 stacks, the damage is Damage + 10, and then the stacks
                // rise to 3.
                damage += (float)_towerSpecial3 * _bloodBladeStacks;
            }
            

            // Stacks are capped at _towerSpecial1. The text meshes and the particle exist only
            // when _towerSpecial1 > 0, which is the same condition that guards this block.
            if (_bloodBladeStacks < _towerSpecial1)
            {
                //increase pos
                _bloodBladeStacks++;
                foreach (TextMesh textmesh in _bloodthirstTextmeshes)
                {
                    textmesh.text = "x" + _bloodBladeStacks;
                }
                if (_bloodThirstParticle != null)
                {
                    _bloodThirstParticle.Play();
                }
            }

            //stop gradual timer
            StopCoroutine("BloodBladeCooldown");
            //start again for gradual timer
            StartCoroutine("BloodBladeCooldown");
        }


        if (_weapon2Sounds.Count > 0)
        {
            AudioController.Instance.PlayCachedSound(_weapon2Sounds[0], 0.1f);
        }

        Vector3 explosionPosition = hit.transform.position;
        
        //check to see if its a rock and adjust explosion pos
        if(hit.transform.gameObject.name.Contains("Rock"))
        {
            // Rocks are assumed to carry a PushableEnemy with a lane; the explosion height is
            // snapped to that lane's first tile.
            explosionPosition.y = hit.transform.gameObject.GetComponent<PushableEnemy>().Lane.BeginningTile.transform.position.y;
        }


        //always a little off, not sure why, it's currrently accounted for though
        explosionPosition.x += 70;

        PhotonNetwork.Instantiate(_katanaProjectilePrefab, transform.position, transform.rotation, 0, data);
        string prefabName = _katanaExplosionPrefab;
        if (_premiumTalentEnabled)
        {
            prefabName = _katanaExplosionPremiumPrefab;
        }
        // The explosion gets the layer and damage through instantiation data, so the damage is
        // applied by the explosion object, not here.
        PhotonNetwork.Instantiate(prefabName, explosionPosition, transform.rotation, 0, new object[] { EnemyLayer, damage});

        yield return new WaitForSeconds(1);

        _isShooting = false;

        //drop the touch
        StopCoroutine("Drop");
        StartCoroutine("Drop");

        yield break;
    }

    /// <summary>
    /// this gradually decreases the bloodblade bonus damage
    /// </summary>
    /// <returns></returns>
    IEnumerator BloodBladeCooldown()
    {
        yield return new WaitForSeconds(_towerSpecial2);

        // All stacks are cleared at once rather than one at a time.
        _bloodBladeStacks = 0;
        foreach (TextMesh textmesh in _bloodthirstTextmeshes)
        {
            textmesh.text = string.Empty;
        }
        if (_bloodThirstParticle != null)
        {
            _bloodThirstParticle.Stop();
        }
    }


    protected override void WireEvents()
    {
        if (!_disableHero)
        {
            // A disabled hero never subscribes, but UnwireEvents still unsubscribes, which is
            // harmless for a delegate that was never added.
            _interactionController.CastTouchBeganEvent += ButtonHit;
        }
    }

    protected override void UnwireEvents()
    {
        _interactionController.CastTouchBeganEvent -= ButtonHit;
    }
}
