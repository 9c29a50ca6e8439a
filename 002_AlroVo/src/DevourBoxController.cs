/*
 * On any trigger contact, destroys the tower or enemy that the game manager finds under the
 * collider's name. It does this by dealing damage equal to that object's maximum health, whatever
 * its current health.
 */
using UnityEngine;

public class DevourBoxController : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        var towerController = FortressGameManager.Instance.GetTowerComponent(other.name);
        if (towerController) {
            towerController.ApplyDamage(towerController.MaxHealth, gameObject);
        }

        // Assuming only minions will be squished
        var enemyController = FortressGameManager.Instance.GetEnemyComponent(other.name);
        if (enemyController) {
            enemyController.ApplyDamage(enemyController.MaxHealth);
        }
    }

}
