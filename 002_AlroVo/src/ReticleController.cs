using UnityEngine;

/// <summary>
/// The aiming reticle of Riggs's minigun; it sits on the point being fired at.
/// </summary>
public class ReticleController : MonoBehaviour
{
	/// <summary>
	/// The point aimed at; the reticle keeps its own depth.
	/// </summary>
	public Vector3 Target
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}
}
