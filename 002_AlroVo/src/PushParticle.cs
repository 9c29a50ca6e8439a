/*
 * Keeps an effect at its parent pushable enemy's position plus Offset every frame, and destroys
 * itself once the parent is gone.
 */
using UnityEngine;

public class PushParticle : MonoBehaviour {

	private PushableEnemy _parent;
	private Vector3 _offset;
	
	public PushableEnemy Parent {
		get { return _parent; }
		set { _parent = value; }
	}
	
	public Vector3 Offset {
		get { return _offset; }
		set { _offset = value; }
	}
	
	public void Update() {
		if (_parent != null) {
            transform.position = _parent.transform.position + _offset;
        }
        else {
            Destroy(gameObject);
        }
	}
}
