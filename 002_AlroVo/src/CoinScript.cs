/*
 * Floating reward coin. Start sizes it by its amount and picks a target; the coin rises for
 * _timeSpentMovingUp seconds, then flies toward that target. Within 5 units it credits the amount
 * if the coin is this player's, may advance the attack-tower tutorial, and destroys itself. Coins
 * for the other player fly to a fixed x position chosen by this player's number and credit
 * nothing.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoinScript : MonoBehaviour
{
    [SerializeField]
    private float _timeSpentMovingUp = 1f;

    [SerializeField]
    private float _minScale;

    [SerializeField]
    private float _maxScale;

    [SerializeField]
    private float _minAmountOfJoulesForScale;

    [SerializeField]
    private float _maxAmountOfJoulesForScaleScale;

    /// <summary>
    /// Moves the coin one unit up per frame during the rise.
    /// </summary>
    private Vector3 _upMoveSpeed;

    [SerializeField]
    private float _jouleMoveSpeed = 480f;

    private Vector3 _guiMoveSpeed;

    private Vector3 _targetPosition;

    private bool _movingUp = true;

    public int CollectionAmount { get; set; }

    public bool IsMine { get; set; }

    private void Start()
    {
        // Matches the target's depth, so the later flight stays in one plane.
        base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, LevelManager.Instance.JoulesMoveTo.transform.position.z);
        this._upMoveSpeed = new Vector3(0f, 1f, 0f);
        float num = (float)this.CollectionAmount;
        if (num < this._minAmountOfJoulesForScale)
        {
            num = this._minAmountOfJoulesForScale;
        }
        if (num > this._maxAmountOfJoulesForScaleScale)
        {
            num = this._maxAmountOfJoulesForScaleScale;
        }
        // Maps the clamped amount to a 0–1 fraction, then to a scale. Example: with an amount
        // range of 10–100 and a scale range of 0.5–1.5, an amount of 55 gives a fraction of 0.5
        // and a scale of 1.0; amounts below 10 give a scale of 0.5.
        float num2 = (num - this._minAmountOfJoulesForScale) / (this._maxAmountOfJoulesForScaleScale - this._minAmountOfJoulesForScale);
        float num3 = (this._maxScale - this._minScale) * num2 + this._minScale;
        base.transform.localScale = new Vector3(num3, num3, num3);
        this._targetPosition = LevelManager.Instance.JoulesMoveTo.transform.position;
        if (!this.IsMine)
        {
            if (FortressGameManager.Instance.MyNumber == 2)
            {
                this._targetPosition = new Vector3(-800f, LevelManager.Instance.JoulesMoveTo.transform.position.y, LevelManager.Instance.JoulesMoveTo.transform.position.z);
            }
            else
            {
                this._targetPosition = new Vector3(100f, LevelManager.Instance.JoulesMoveTo.transform.position.y, LevelManager.Instance.JoulesMoveTo.transform.position.z);
            }
        }
        base.StartCoroutine(this.MovingUp());
    }

    private void Update()
    {
        if (this._movingUp)
        {
            base.transform.position += this._upMoveSpeed;
        }
        else
        {
            float num = Vector3.Distance(base.transform.position, this._targetPosition);
            // Arrival threshold of 5 units; MoveTowards never overshoots the target.
            if (num > 5f)
            {
                base.transform.position = Vector3.MoveTowards(base.transform.position, this._targetPosition, this._jouleMoveSpeed * Time.deltaTime);
            }
            else
            {
                if (this.IsMine)
                {
                    LevelManager.Instance.IncreaseEconomy(this.CollectionAmount);
                    LevelManager.Instance.JouleBoxGlow();
                }
                // An arrival during the attack-tower tutorial, when no tutorial state is active,
                // advances the tutorial.
                if (TutorialManager.Instance.Tutorial == Tutorial.AttackTower && TutorialManager.Instance.TutorialState == TutorialState.None)
                {
                    base.StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }

    /// <summary>
    /// Ends the rise after the set time, and Update then switches to the flight.
    /// </summary>
    private IEnumerator MovingUp()
    {
        yield return new WaitForSeconds(this._timeSpentMovingUp);
        this._movingUp = false;
        yield break;
    }
}
