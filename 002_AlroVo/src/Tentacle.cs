/*
 * Drives one boss tentacle that sweeps left and right across the playfield until its health is
 * gone, and it crushes any tower it touches that is not a bomb. Start launches the movement cycle.
 * Each leg of the cycle is a timed coroutine, and ApplyDamage can cut a leg short through the
 * shared _retreat flag. Die replaces the cycle with a rightward slide that ends by destroying the
 * tentacle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Tentacle : BossBase {
	[SerializeField] private string _idle;
	private bool _retreat;
	[SerializeField]private string _tentacleSfx = "sfx_tentacle";
	[SerializeField]private string _laughSfx = "sfx_tentacleese_laugh";
	protected override void Start() {
		base.Start();
		AudioController.Instance.LoadSound(_tentacleSfx);
		AudioController.Instance.LoadSound(_laughSfx);
		_animatedSprite.PlayFromFrame( _idle,UnityEngine.Random.Range(0,_animatedSprite.CurrentClip.frames.Length));
		StartCoroutine(TentacleeseUpdateRoutine());
	}
	
	private IEnumerator TentacleeseUpdateRoutine() {
		while (_health > 0)
		{
			yield return StartCoroutine(MoveTentacleRoutine(UnityEngine.Random.Range(8, 15), -18f));
			// The int overload of Random.Range excludes its upper bound, so this leg always lasts
			// 3 seconds, and at -50 units per second the tentacle moves at most 150 units left.
			yield return StartCoroutine(MoveTentacleRoutine(UnityEngine.Random.Range(3, 4), -50f));
			yield return StartCoroutine(MoveTentacleRoutine(UnityEngine.Random.Range(10, 15), 30f));
			yield return new WaitForSeconds(10);
			_retreat = false;
		}
	}
	
	private IEnumerator MoveTentacleRoutine(float time, float speed)
	{
		time += Time.time;
		Vector3 position = transform.position;
		if (speed > 0) {
			_retreat = false;
		}
		while (Time.time < time)
		{
			if (speed < 0 && position.x < 180) {
				yield break;
			}
			
			if (speed > 0 && position.x >= 850) {
				yield break;
			}
			
			// While _retreat is set, each leftward leg ends on its first frame, so after a hit the
			// tentacle skips ahead to the rightward leg, which clears the flag.
			if (_retreat)
			{
				yield break;
			}
			position.x += Time.deltaTime * speed;
			transform.position = position;
			if (Time.timeScale > 0) {
				AudioController.Instance.PlayCachedSound(_tentacleSfx,4f *Time.timeScale);
			}
			
			yield return null;
		}

		yield return null;
	}
	
	public override void ApplyDamage(float amountOfDamage, GameObject attacker) {
		_retreat = true;
		base.ApplyDamage(amountOfDamage, attacker);
	}
	
	override protected void Die() {
		StopAllCoroutines();
		StartCoroutine(DeathRecoil());
	}

	private IEnumerator DeathRecoil() {
		yield return null;
		var position = transform.position;
		// At 60 units per second, a tentacle dying at x = 500 takes 7.5 seconds to pass 950.
		while (position.x < 950)
		{
			position.x += 60 * Time.deltaTime;
			transform.position = position;
			yield return null;
		}
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
	
	public void OnTriggerEnter(Collider other) {
		var tower = FortressGameManager.Instance.GetTowerComponent(other.name);
		if (tower != null && tower.GetComponent<TurtleBombController>() == null && tower.GetComponent<PlacableBomb>() == null) {
			tower.ApplyDamage(tower.Health, gameObject);
			AudioController.Instance.PlayCachedSound(_laughSfx,0.1f);
		}
	}
}
