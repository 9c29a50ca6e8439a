/*
 * Places a worm at a random horizontal offset from a tile and moves it at constant speed toward
 * the tile; on arrival it spawns the devour prefab and destroys itself.
 */
using UnityEngine;

public class WormController : MonoBehaviour 
{
	[SerializeField] private float _maxDistanceFromTargetTile;
	[SerializeField] private float _minDistanceFromTargetTile;
	[SerializeField] private float _moveSpeed;
	[SerializeField] private GameObject _devourPrefab;
	private Vector3 _targetLocation;

	public void SetTargetTile(Tile tile)
	{
		// Maps Random.value to an offset whose size lies between min and max on either side: with
		// max 5 and min 2, 0.25 gives -1.5 and then -3.5, and 0.75 gives 3.5.
		float randomXOffset = Random.value * 2 * (_maxDistanceFromTargetTile - _minDistanceFromTargetTile);
		randomXOffset -= _maxDistanceFromTargetTile - _minDistanceFromTargetTile;
		randomXOffset += randomXOffset < 0 ? -_minDistanceFromTargetTile : _minDistanceFromTargetTile;
		Vector3 pos = tile.transform.position;
		pos.x += randomXOffset;
		transform.position = pos;
		_targetLocation = tile.transform.position;
	}

	private void Update()
	{
		Move();
	}

	private void Move()
	{
		// Once within 1 unit of the tile, the worm stops moving and devours it.
		if (Vector3.Distance(_targetLocation, transform.position) > 1)
		{
			Vector3 direction = (_targetLocation - transform.position).normalized;

			transform.position += direction * _moveSpeed * Time.deltaTime;
		}
		else
		{
			DevourTile();
		}
	}

	private void DevourTile()
	{
		GameObject devourInstance = Instantiate(_devourPrefab) as GameObject;
		devourInstance.transform.position = transform.position;
		Destroy(gameObject);
	}
}
