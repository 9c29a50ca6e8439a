/*
 * Destroys its own game object in any frame where Parent is unset or its tower has been destroyed.
 */
using UnityEngine;

public class ArmsController : MonoBehaviour
{
	private GeneratorTowerController _parent;

	public GeneratorTowerController Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}

	void Update()
	{
		if(_parent == null)
		{
			Destroy(gameObject);
		}
	}
}
