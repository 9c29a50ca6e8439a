using UnityEngine;

/// <summary>
/// A pulse around its enemy that stuns the towers within Radius that fight enemies of EnemyLayer.
/// </summary>
public class StunSphereController : MonoBehaviour
{
	private bool _isActive;

	public float Radius { get; set; }

	/// <summary>
	/// The layer name of the enemy the sphere belongs to; towers aiming at that layer are stunned.
	/// </summary>
	public string EnemyLayer { get; set; }

	/// <summary>
	/// Stuns every tower in range for stunTime, on behalf of stunner.
	/// </summary>
	public void Activate(GameObject stunner, float stunTime)
	{
		_isActive = true;
		foreach (BaseTowerController tower in LevelManager.Instance.Towers.ToArray())
		{
			if (tower != null && tower.EnemyLayer == EnemyLayer && Vector3.Distance(tower.transform.position, transform.position) <= Radius)
			{
				tower.Stun(stunner, stunTime);
			}
		}
	}

	public void Deactivate()
	{
		_isActive = false;
	}
}
