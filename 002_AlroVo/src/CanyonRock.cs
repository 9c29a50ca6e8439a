/*
 * A rock that enemies push along MoveDirection. Trigger enter and exit keep a set of the live
 * enemies inside its collider. Each frame the set is pruned, and the rock moves at a speed that
 * grows with the logarithm of how many enemies remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanyonRock : MonoBehaviour 
{
    private HashSet<EnemyBase> _enemies;
   
    public Vector3 MoveDirection { get; set; }

    void Awake() 
    {
        _enemies = new HashSet<EnemyBase>();    
    }

    void Update() 
    {
        Move();
    }

    private void Move()
    {
        // Dead or destroyed enemies can stay in the set with no exit event, so they are dropped
        // here before counting.
        _enemies.RemoveWhere(e => e == null || e.IsDead);
        if(_enemies.Count > 0) 
        {
            // One enemy gives a speed of 1 unit per second, ten give 2 and a hundred give 3.
            float speed = Mathf.Log10(_enemies.Count) + 1;
            transform.position += MoveDirection.normalized * (speed * Time.deltaTime);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy")) 
        {
            EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
            if (!enemy.IsDead)
            {
                _enemies.Add(enemy);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
            _enemies.Remove(enemy);
        }
    }
}
