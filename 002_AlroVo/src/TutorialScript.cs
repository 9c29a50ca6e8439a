/*
 * Runs a timed two-step tutorial in the scene. Start looks up four scene objects by name. On level
 * 1 it spawns the first bars prefab and deactivates the first tile and spawner objects. After 5
 * seconds a coroutine destroys the first bars, reactivates those objects, spawns the second bars
 * and deactivates the second pair.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Helpers;
using UnityEngine;

public class TutorialScript : MonoBehaviour
{
	[SerializeField] private GameObject FirstBarsPrefab;
	[SerializeField] private GameObject SecondBarsPrefab;
	
	private GameObject DisableLanes1;
	private GameObject DisableLanes2;
	
	private GameObject DisableSpawner1;
	private GameObject DisableSpawner2;

	private GameObject FirstBarsObject;
	private GameObject SecondBarsObject;

	// Use this for initialization
	void Start ()
	{
		DisableLanes1 = GameObject.Find("DisableFirstTiles");
		DisableSpawner1 = GameObject.Find("DisableFirstSpawner");

		DisableLanes2 = GameObject.Find("DisableSecondTiles");
		DisableSpawner2 = GameObject.Find("DisableSecondSpawner");

		if (DataManager.Instance.CurrentLevel == 1)
		{
			SetupFirstTutorialPart();
		}
		// Started on every level, not only level 1, so the second part always begins after 5
		// seconds.
		StartCoroutine(waitForTutorial2());
	}
	
	// Update is called once per frame
	void Update () {
	}

	IEnumerator waitForTutorial2()
	{
		yield return new WaitForSeconds(5f);
		EndFirstTutorialPart();
	}

	private void SetupFirstTutorialPart()
	{
		FirstBarsObject = Instantiate(FirstBarsPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		DisableLanes1.SetActive(false);
		DisableSpawner1.SetActive(false);
	}

	private void EndFirstTutorialPart()
	{
		Destroy(FirstBarsObject);
		DisableLanes1.SetActive(true);
		DisableSpawner1.SetActive(true);
		SetupSecondTutorialPart();
	}

	private void SetupSecondTutorialPart()
	{
		SecondBarsObject = Instantiate(SecondBarsPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		DisableLanes2.SetActive(false);
		DisableSpawner2.SetActive(false);
	}
	
	private void EndSecondTutorialPart()
	{
		Destroy(SecondBarsObject);
		DisableLanes2.SetActive(true);
		DisableSpawner2.SetActive(true);
	}
	
}
