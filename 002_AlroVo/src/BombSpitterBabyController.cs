/*
 * Walking bomb projectile. It waits in place until its appear animation and sprite clip end, then
 * plays its walk and wiggle clips and moves through the base projectile Update. Start zeroes its
 * contact damage and keeps that value as explosion damage, so hitting an enemy or boss does harm
 * only through the spawned TurtleBombExplosion. The premium flag adds speed in the direction of
 * travel.
 */
using System;
using UnityEngine;

public class BombSpitterBabyController : ProjectileController
{
    [SerializeField]
    private Animation _appearAnimation;

    [SerializeField]
    private tk2dAnimatedSprite _sprite;

    [SerializeField]
    private string _walkAnimationName;

    [SerializeField]
    private string _wiggleAnimationName;

    [SerializeField]
    private GameObject _explosionPrefab;

    private bool _startWalking;

    /// <summary>
    /// Damage taken off the projectile at Start, truncated to an int, and handed to the explosion.
    /// </summary>
    private int _explosionDamage;

    [SerializeField]
    private float _premiumMoveSpeedIncrease = 5f;

    protected override void Start()
    {
        this._explosionDamage = (int)base.AmountOfDamage;
        // With contact damage at zero, the explosion is the only source of damage.
        base.AmountOfDamage = 0f;
        if (base.IsPremium)
        {
            // The increase takes the sign of the speed, so premium makes the bomb faster in either
            // direction. Example: a speed of −20 with an increase of 5 becomes −25.
            if (this._speed < 0f)
            {
                this._premiumMoveSpeedIncrease *= -1f;
            }
            this._speed += this._premiumMoveSpeedIncrease;
        }
    }

    protected override void Update()
    {
        if (!this._startWalking)
        {
            if (!this._appearAnimation.isPlaying && !this._sprite.isPlaying())
            {
                this._startWalking = true;
                this._sprite.Play(this._walkAnimationName);
                this._appearAnimation.Play(this._wiggleAnimationName);
                // The origin is reset where walking begins, not where the bomb spawned.
                this._xOrigin = base.transform.position.x;
            }
        }
        else
        {
            base.Update();
        }
    }

    private void Explode()
    {
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this._explosionPrefab, base.transform.position, Quaternion.identity);
        TurtleBombExplosion component = gameObject.GetComponent<TurtleBombExplosion>();
        component.EnemyLayer = this._enemyLayer;
        component.Damage = this._explosionDamage;
    }

    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase bossComponent = FortressGameManager.Instance.GetBossComponent(other.name);
        // Grabbed enemies are ignored; the flag stops a second contact from making a second
        // explosion.
        if (enemyComponent != null && !enemyComponent.IsGrabbed)
        {
            if (this._hasDamagedEnemy)
            {
                return;
            }
            this._hasDamagedEnemy = true;
            this.Explode();
            // The bomb is removed only after hitting an attackable enemy on the target layer;
            // otherwise it explodes but stays, and the flag blocks further explosions.
            if (enemyComponent.CanBeAttacked && enemyComponent.gameObject.layer == LayerMask.NameToLayer(this._enemyLayer))
            {
                if (this._projectileSound != null)
                {
                    AudioController.Instance.PlayCachedSound(this._projectileSound, 0.1f);
                }
                if (base.gameObject != null)
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                }
            }
        }
        else if (bossComponent != null)
        {
            // Contact with a boss explodes and removes the bomb with no further checks.
            if (this._hasDamagedEnemy)
            {
                return;
            }
            this._hasDamagedEnemy = true;
            this.Explode();
            if (this._projectileSound != null)
            {
                AudioController.Instance.PlayCachedSound(this._projectileSound, 0.1f);
            }
            if (base.gameObject != null)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
