/*
 * Shows the enemies the other player picked before a match, then moves on to the hero menu. In a
 * network match it waits for RPCManager to report both players ready, reads the opponent's
 * comma-separated enemy list and lays the enemy prefabs out in a grid. SetEnemies skips the
 * network path and uses a given list instead. After _timeToWait seconds, or on the next or map
 * button, the appear animation plays backwards and the menu exits. _waiting lets only the first
 * exit request through.
 */
using System;
using System.Collections;
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class PregameSignMenu : IButtonListener
{
 	[SerializeField] GUIButton _nextButton;
	[SerializeField] Transform _objectContainer;
	[SerializeField] Animation _appearAnimation;

	//object positioning
	[SerializeField] Vector2 _enemySpritePosition = new Vector2(310, -100);
	[SerializeField] Vector2 _enemySpriteOffset = new Vector2(160, -150);
	[SerializeField] int _enemiesPerRow = 4;
	
	[SerializeField]float _timeToWait = 4;
	
	string[] _selectedEnemies;
	/// <summary>
	/// Set by SetEnemies; it makes Start skip the readiness check and NextButton skip reporting
	/// readiness.
	/// </summary>
	bool _enemiesHaveBeenSetManually;
	bool _waiting;

	void Start()
	{
		if(!_enemiesHaveBeenSetManually)
		{
			
			if(!RPCManager.Instance.Player1Ready ||	!RPCManager.Instance.Player2Ready)
			{
				if(_nextButton != null)
				{
					_nextButton.disable();
				}
				RPCManager.Instance.PlayersReady += PlayersAreReady;
				ShowWaitingForOpponent();
			}
			else
			{
				OpponentHasSelectedEnemies();
			}
		}
		
		Time.timeScale = 1;
		// Runs whichever branch Start took, so the menu advances on its own after _timeToWait
		// seconds in either case.
		StartCoroutine(WaitAndNext());
	}

	void OnDestroy()
	{
		if(RPCManager.Instance != null)
		{
			RPCManager.Instance.PlayersReady -= PlayersAreReady;
		}
	}
	IEnumerator WaitAndNext()
	{
		yield return new WaitForSeconds(_timeToWait);
		StartCoroutine(ReverseOutExit(_appearAnimation, NextButton));	
	}
	
	void ShowWaitingForOpponent()
	{
	}
	void RemoveWaitingForOpponent()
	{

	}
	void PlayersAreReady()
	{
		RPCManager.Instance.PlayersReady -= PlayersAreReady;
		RemoveWaitingForOpponent();
		if(_nextButton != null)
		{
			_nextButton.enable();
		}
		OpponentHasSelectedEnemies();
	}
	void OpponentHasSelectedEnemies()
	{
		string enemyString;
		// Player 1 shows player 2's picks and player 2 shows player 1's; any other number leaves
		// the screen without enemies.
		if(FortressGameManager.Instance.MyNumber == 1)
		{
			enemyString = RPCManager.Instance.Player2Enemies;
		}
		else if(FortressGameManager.Instance.MyNumber == 2)
		{
			enemyString = RPCManager.Instance.Player1Enemies;
		}
		else
		{
			return;
		}
		
		string[] enemies = enemyString.Split(',');
		_selectedEnemies = enemies;
		DisplayAllEnemies();
	}
	
	public void SetEnemies(string[] enemyNames)
	{
		_enemiesHaveBeenSetManually = true;
		if(RPCManager.Instance != null)
		{
			RPCManager.Instance.PlayersReady -= PlayersAreReady;
		}
		// Copies the names, so later changes to the caller's array do not affect the display.
		_selectedEnemies = new string[enemyNames.Length];
		enemyNames.CopyTo(_selectedEnemies, 0);
		DisplayAllEnemies();
		if(_nextButton != null)
		{
			_nextButton.enable();
		}
	}

	IEnumerator WaitAndAnimate()
	{
		yield return null;
		yield return new WaitForSeconds(0.5f);
		_appearAnimation.Play();
	}

	void DisplayAllEnemies()
	{
		int row = 0;
		// The column counter starts at 1 for the first row only. With the defaults, the first
		// three enemies land at x 470, 630 and 790 on y -100. The counter then resets to 0, so
		// later rows hold four enemies starting at x 310, with y dropping by 150 per row.
		int count = 1;

		for(int i = 0; i < _selectedEnemies.Length; i++ )
		{
			float x = _enemySpriteOffset.x*count + _enemySpritePosition.x;
			float y = _enemySpriteOffset.y*row + _enemySpritePosition.y;

			DisplayEnemyAtPosition(_selectedEnemies[i], x, y);

			count++;
			if(count >= _enemiesPerRow)
			{
				count = 0;
				row++;
			}

		}
		StartCoroutine("WaitAndAnimate");
	}

	void DisplayEnemyAtPosition(string name, float x, float y)
	{

		// Empty entries, such as those from a trailing comma in the enemy string, are skipped.
		if(name == string.Empty || name == null)
		{
			return;
		}
		
		GameObject obj = Instantiate(ResourceManager.Instance.LoadSingleResource(new AssetInfo(name, null, Priority.High))) as GameObject; 
     	EnemyBase enemyController = obj.GetComponent<EnemyBase>();
		if(enemyController != null)
		{
			// The enemy's behaviour is switched off so the prefab is only shown, not run.
			enemyController.enabled = false;
		}
		obj.transform.parent = _objectContainer;
	 	obj.transform.localPosition = new Vector3(x,y,-0.6f);
	}

	
	public override void ButtonUnpressed(GUIButton button) 
	{
		if(button.name.Contains("NextButton"))
		{
			StartCoroutine(ReverseOutExit(_appearAnimation, NextButton));
		}
		else if(button.name.Contains("MapButton"))
		{
			StartCoroutine(ReverseOutExit(_appearAnimation, MapButton));
		}
	}

	IEnumerator ReverseOutExit(Animation anim, Action exitMethod)
	{
		
		if(!_waiting)
		{	
			_waiting = true;
			// Starting at the clip's end with speed -1 plays it backwards, and the 0.65 second
			// wait gives it time to play before the exit method runs.
			anim[anim.clip.name].time = anim[anim.clip.name].length;
			anim[anim.clip.name].speed = -1;
			anim.Play();
			yield return new WaitForSeconds(0.65f);
			exitMethod();	
		}
	}

	void MapButton()
	{	
		if(LoadingMenuController.Instance!=null)
		{
			LoadingMenuController.Instance.Enable();
		}
		
		if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{
			RPCManager.Instance.DisconnectPlayer();
		}
		StartCoroutine("ReturnToMap");
	}

	IEnumerator ReturnToMap()
	{
		yield return new WaitForEndOfFrame();
		FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
		FortressGameManager.Instance.CurrentGameMode = GameMode.None;
		GameOptions.Instance.ResetTimeScale(true);
		
		TutorialManager.ResetTutorial();
		TutorialManager.DestroyInstance();
		
		CampaignManager.UnloadCurrentLevel();
		
		Application.LoadLevel("MapScene");	
	}

	void NextButton()
	{
		if(!_enemiesHaveBeenSetManually)
		{
			RPCManager.Instance.PlayerReady(false);
		}
		
		GameObject obj = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
		obj.transform.parent = transform.parent;
		if(CampaignManager.Instance.PreselectedHeroLevel)
		{
			// With a preselected hero level, the hero menu is parked far away in world space
			// instead of being placed over this one.
			obj.transform.position = new Vector3(-1000, -1000, -1000);
		}
		else
		{
	        obj.transform.localPosition = transform.localPosition;
		}
		
		Destroy(gameObject);
		
	}
}
