/*
 * Performs a hitscan attack: one ray is cast from the owning gameObject's position along
 * AttackDirection, up to AttackDistance, and can be filtered by a layer mask built from the
 * serialized layer names. The hit collider's name is looked up through FortressGameManager both as
 * an enemy and as a tower, and each match takes AttackDamage.
 */
using UnityEngine;

[System.Serializable]
public class BaseWeapon {
	
	[SerializeField]
	bool _attackIsConstrainedToLayers = false;
	[SerializeField]
	string[] _attackLayerNames;
	[SerializeField]
	Vector3 _attackDirection;
	[SerializeField]
	float _attackDistance;
	[SerializeField]
	float _attackDamage;
	bool _layerNamesApplied = false;
	
	public bool AttackIsConstrainedToLayers
	{
		get { return _attackIsConstrainedToLayers; }
		set { _attackIsConstrainedToLayers = value; }
	}
	public int AttackLayerMask
	{
		get;private set;
	}
	public Vector3 AttackDirection//For hitscan weapons
	{
		get { return _attackDirection; }
		set { _attackDirection = value; }
	}
	public float AttackDistance//For hitscan weapons
	{
		get { return _attackDistance; }
		set { _attackDistance = value; }
	}
	public float AttackDamage
	{
		get { return _attackDamage; }
		set { _attackDamage = value; }
	}
	public GameObject gameObject
	{
		get;
		set;
	}

	void Awake()
	{
		AttackLayerMask = 0;
		ApplyLayerNames();
	}
	
	void ApplyLayerNames()
	{
		_layerNamesApplied = true;
		if(_attackLayerNames != null)
		{
			foreach(string layerName in _attackLayerNames)
			{
				AddAttackLayer(LayerMask.NameToLayer(layerName));
			}
		}
	}
	
	public void AddAttackLayer(int layer)
	{
		// Sets the layer's bit: for layer 8, 1 << 8 = 256 is ORed in. Adding a layer that is
		// already set leaves the mask unchanged.
		int v = (1 << layer);
		AttackLayerMask = v | AttackLayerMask;
	}
	
	public void RemoveAttackLayer(int layer)
	{
		int v = (1 << layer);
		// Inverting the single bit sets every other bit, so the AND clears only this layer; for
		// layer 8 the mask loses 256.
		v = ~v;
		AttackLayerMask = v & AttackLayerMask;
	}
	
	public virtual void Attack()
	{
		Ray ray = new Ray(gameObject.transform.position, _attackDirection);
		RaycastHit hit;
		bool successRaycast;
		
		// If the serialized names have not been turned into mask bits yet, that happens on the
		// first constrained attack, before the mask is used.
		if(_attackIsConstrainedToLayers && !_layerNamesApplied)
			ApplyLayerNames();
		if(_attackIsConstrainedToLayers)
			successRaycast = Physics.Raycast(ray, out hit, AttackDistance, AttackLayerMask);
		else
			successRaycast = Physics.Raycast(ray, out hit, _attackDistance);
		
		
		if(successRaycast)
		{
			EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(hit.collider.name);
			BaseTowerController tower = FortressGameManager.Instance.GetTowerComponent(hit.collider.name);
			
			if (enemy != null)
			{
                enemy.ApplyDamage(_attackDamage);
			}
			
			// A hit name that matches both an enemy and a tower damages both; the tower also
			// receives the attacking gameObject.
			if (tower != null)
            {
                tower.ApplyDamage(_attackDamage, gameObject);
            }
		}
	}
	
}
