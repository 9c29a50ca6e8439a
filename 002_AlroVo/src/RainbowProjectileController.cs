/*
 * Moves the object up by _moveSpeed each frame, not scaled by frame time, and destroys it once it
 * passes _destroyYPosition.
 */
using UnityEngine;

public class RainbowProjectileController : MonoBehaviour {
	[SerializeField]
	private float _moveSpeed;
	[SerializeField]
	private float _destroyYPosition;
	
    private void Update() {
        transform.position += new Vector3(0,_moveSpeed,0);
	    if (transform.position.y > _destroyYPosition) {
    	    Destroy(gameObject);
    	}
	}
}
