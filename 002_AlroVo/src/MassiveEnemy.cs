/*
 * Handles a tall enemy that can attack two towers at once, one below its centre and one above.
 * Waypoints are shifted up by _yOffset when they are assigned. FindTower casts a ray along the
 * travel direction from a point _yOffset below the position and another _yOffset above it. Each
 * hit is stored in its own slot of _attackedTowers, and a slot that already holds a tower is not
 * searched again.
 */
using UnityEngine;

public class MassiveEnemy : EnemyBase {

    [SerializeField]
    private float _yOffset;
    private GameObject[] _attackedTowers = new GameObject[2];
    
    public override Vector3[] WayPoint {
        get { return _wayPoint; }
        set
        {
            _wayPoint = value;
            
            for (int i = 0; i < _wayPoint.Length; i++ ) {
                // Vector3 is a struct, so this raises y in place in the given array, which changes
                // the caller's array too.
                _wayPoint[ i ][ 1 ] += _yOffset;
            }
            
            _currentWayPoint = 0;
            // Resets to the first waypoint and points the heading at it.
            _nextWayPoint = (_wayPoint[_currentWayPoint] - transform.position).normalized;
            
            
        }
    }
    
    
    protected override void FindTower() {
        if (_attackedTowers[0] == null) {
            GameObject tower = GetBottomTowerInRange();
            if (tower != null) {
                StartCoroutine(AttackTower(tower));
            }
        }
            
		if(_attackedTowers[1] == null)
        {
			GameObject tower = GetTopTowerInRange();
			if (tower != null) {
				StartCoroutine(AttackTower(tower));
			}
        }
    }
    
	private GameObject GetBottomTowerInRange() {
		if (IsTravelingLeft)
		{
			if (!_isStunned && !_isGrabbed && !IsDead)
			{
				// Bit mask for the Tower layer, so the ray only hits towers, out to _range.
				int layerMask = 1 << LayerMask.NameToLayer("Tower");
				RaycastHit hit;
				if (_attackedTowers[0] == null && Physics.Raycast (transform.position - new Vector3(0,_yOffset,0), new Vector3 (-1, 0, 0), out hit, _range, layerMask)) {
					_attackedTowers[0] = hit.collider.gameObject;
					return hit.collider.gameObject;
				} 
			}
			return null;
		}
		if (!_isStunned && !_isGrabbed && !IsDead)
		{
			int layerMask = 1 << LayerMask.NameToLayer("Tower");
			RaycastHit hit;
			if (_attackedTowers[0] == null && Physics.Raycast (transform.position - new Vector3(0,_yOffset,0), new Vector3 (1, 0, 0), out hit, _range, layerMask)) {
				_attackedTowers[0] = hit.collider.gameObject;
				return hit.collider.gameObject;
			} 
		}
		return null;
	}
	
	private GameObject GetTopTowerInRange() {
		// When travelling left the ray points along -x, otherwise along +x; a stunned, grabbed or
		// dead enemy finds nothing.
		if (IsTravelingLeft)
		{
			if (!_isStunned && !_isGrabbed && !IsDead)
			{
				int layerMask = 1 << LayerMask.NameToLayer("Tower");
				RaycastHit hit;
				if (_attackedTowers[1] == null && Physics.Raycast (transform.position + new Vector3(0,_yOffset,0), new Vector3 (-1, 0, 0), out hit, _range, layerMask)) {
					_attackedTowers[1] = hit.collider.gameObject;
					return hit.collider.gameObject;
				} 
			}
			return null;
		}
		if (!_isStunned && !_isGrabbed && !IsDead)
		{
			int layerMask = 1 << LayerMask.NameToLayer("Tower");
			RaycastHit hit;
			if (_attackedTowers[1] == null && Physics.Raycast(transform.position + new Vector3(0,_yOffset,0), new Vector3(1, 0, 0), out hit, _range, layerMask)) {
				_attackedTowers[1] = hit.collider.gameObject;
				return hit.collider.gameObject;
			}
		}
		return null;
	}
}
