/*
 * Spawns the devour box at this object's position, keeps it for five end-of-frame waits plus 2
 * seconds, then destroys the box and itself.
 */
using UnityEngine;
using System.Collections;

public class WormDevourController : MonoBehaviour 
{
	[SerializeField] private GameObject _devourBox;

	private void Start()
	{
		StartCoroutine(Devour());
	}

	private IEnumerator Devour()
	{
		GameObject box = Instantiate(_devourBox) as GameObject;
		box.transform.position = transform.position;

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(2);
		Destroy(box);
		Destroy(gameObject);
	}
}
