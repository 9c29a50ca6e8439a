/*
 * Game-over popup that pauses the game, plays a cached sound and types out a random loading tip
 * one character per frame. In multiplayer it keeps itself lined up horizontally with the main
 * camera. Each button release first restores the time scale, then by button name restarts the
 * current level, returns to the intro scene, or returns to the map scene. Restart and map run as
 * coroutines, so the loading menu is enabled before the level is torn down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;

public class GameOverMenuController : PopupMenuController
{
	#region Private Fields

	private Camera _camera;
	
	#endregion

	#region Serialized Fields

	[SerializeField] private WrappedTextMesh _textTip;

	[SerializeField] private string _sfxYouGotHugged = "yougothugged";

	#endregion

	#region Unity Methods

	protected override void Start()
	{
		base.Start();

		AudioController.Instance.LoadSound( _sfxYouGotHugged );

		_camera = CameraManager.MainCamera;
		// Pauses gameplay; the tip coroutine still advances because yield return null waits for
		// frames, not scaled time.
		Time.timeScale = 0f;
		StartCoroutine( ToolTipTextRoutine() );

		AudioController.Instance.PlayCachedSound( _sfxYouGotHugged, 0.1f );
	}

	public void Update()
	{
		// follow the camera if its a multiplayer match
		if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{	
			// Adds the x gap so the popup's x equals the camera's while y and z stay put; e.g.
			// camera at 12 and popup at 5 moves it by 7.
			this.transform.position += new Vector3(_camera.transform.position.x - this.transform.position.x, 0f, 0f);
		}
	}

	#endregion

	#region Tip Methods
		
	IEnumerator ToolTipTextRoutine()
	{
		var tips = LoadingMenuController.Instance.Tips;
		// Picks an index from 0 to Count-1, since the integer Random.Range excludes its upper
		// bound; this needs at least one tip.
		var tip = tips[Random.Range (0, tips.Count)];
		var scrollingTip = string.Empty;
		
		for (int i = 0; i < tip.Length; i++)
		{
			yield return null;
			
			scrollingTip += tip[i];
			_textTip.Text = scrollingTip;
		}
		
		yield return null;
	}

	#endregion

	#region Button Callbacks

	public override void ButtonPressed(GUIButton button)
	{
	}

	public override void ButtonUnpressed(GUIButton button)
	{
		GameOptions.Instance.ResetTimeScale(true);

		if( button.gameObject.name.Contains( "RestartButton" ) )
		{
			StartCoroutine( RestartRoutine() );
		}
		else if( button.gameObject.name.Contains( "MainMenuButton" ) )
		{
			// Finds the campaign manager instance by its clone name and destroys it before
			// resetting the game manager and loading the intro scene.
			Destroy (GameObject.Find("CampaignManager(Clone)"));
			FortressGameManager.Instance.Reset ();
	
			LoadingManager.Instance.LoadLevel("IntroScene");
		}
		else if (button.name.Contains("WorldMap"))
		{
			StartCoroutine( ReturnToMap() );
		}
	}

	private IEnumerator RestartRoutine()
	{
		LoadingMenuController.Instance.Enable();

		if( LevelManager.Instance.Environment != null && LevelManager.Instance.Environment.Boss != null )
		{
			Destroy( LevelManager.Instance.Environment.Boss.gameObject );
		}

		LevelManager.Instance.RemoveAllTowers();
		LevelManager.Instance.RemoveAllEnemies();
		LevelManager.Instance.RemoveAllEnvironmentObjects();

		// Must come before the wait: WaitForSeconds counts scaled time, so at a time scale of 0
		// the coroutine would never resume.
		Time.timeScale = 1f;
		
		yield return new WaitForSeconds( 1f );

		var necromancers = GameObject.FindGameObjectsWithTag( "Necromancer" );
		for( int i = 0; i < necromancers.Length; ++i )
		{
			if( null != necromancers[ i ] )
			{
				// Removed through PhotonNetwork.Destroy rather than Destroy, so the removal goes
				// through Photon.
				PhotonNetwork.Destroy( necromancers[ i ] );
			}
		}
		
		TutorialManager.ResetTutorial();
		TutorialManager.Instance.DestroyArrow();
		TutorialManager.DestroyInstance();
		CampaignManager.UnloadCurrentLevel();

		CampaignManager.Instance.LoadAndStartCurrentLevel( false, LevelManager.Instance.CurrentLevel.IsEndless );

		GameOptions.Instance.ResetTimeScale(true);
		Exit();
	}

	IEnumerator ReturnToMap()
	{
		LoadingMenuController.Instance.Enable();
		// Lets the frame finish after the loading menu is enabled, before the level is unloaded
		// and MapScene loads.
		yield return new WaitForEndOfFrame();

		FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
		FortressGameManager.Instance.CurrentGameMode = GameMode.None;
		GameOptions.Instance.ResetTimeScale(true);

		TutorialManager.ResetTutorial();
		TutorialManager.DestroyInstance();
		
		CampaignManager.UnloadCurrentLevel();

		Application.LoadLevel( "MapScene" );
	}

		IEnumerator ReturnToMenu()
	{
		Time.timeScale = 1f;
		yield return new WaitForSeconds(0.06f);
		
		FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
		FortressGameManager.Instance.CurrentGameMode = GameMode.None;
		GameOptions.Instance.ResetTimeScale(true);
		
		TutorialManager.ResetTutorial();
		TutorialManager.DestroyInstance();

		CampaignManager.UnloadCurrentLevel();
		
		Application.LoadLevel("IntroScene");
	}
	
	#endregion
}
