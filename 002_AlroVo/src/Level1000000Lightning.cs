/*
 * Spawns a lightning effect loaded from resources at this object's position, sets its depth by the
 * target enemy's lane, and removes both the effect and this object after one second.
 */
using UnityEngine;
using System.Collections;

public class Level1000000Lightning : MonoBehaviour 
{
    public GameObject Target { get; set; }

	// Use this for initialization
	void Start () 
    {
        StartCoroutine(DoLightning());
	}

    private IEnumerator DoLightning()
    {
        GameObject lightning = (GameObject) Instantiate(Resources.Load("WizardHatAttack"));
        Vector3 position = transform.position;

        int lane = 0;
        // Target must be set before Start runs, because its name is read here.
        EnemyBase targetEnemy = FortressGameManager.Instance.GetEnemyComponent(Target.name);

        if ( targetEnemy != null )
        {
            lane = targetEnemy.Lane.Number;
        }

        // Lane 0, also used when the target is not a known enemy, nudges z slightly forward from
        // its current value. Lanes 1 to 5 set fixed depths, and any other lane number keeps the
        // original z.
        switch ( lane )
        {
            case 0: position.z -= .001f; break;
            case 1: position.z = -1.099f; break;
            case 2: position.z = -1.199f; break;
            case 3: position.z = -1.299f; break;
            case 4: position.z = -1.399f; break;
            case 5: position.z = -1.499f; break;
        }

        lightning.transform.position = position;

        yield return new WaitForSeconds(1f);

        Destroy(lightning);
        Destroy(gameObject);

        yield break;
    }
}
