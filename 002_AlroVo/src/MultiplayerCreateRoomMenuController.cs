/*
 * Lets the host of a custom multiplayer room pick a map and an optional password, then creates the
 * room and opens the room menu as its master. Awake builds the list of selectable maps from
 * campaign progress, always ending with a random entry. The arrow buttons cycle an index through
 * that list and ShowMapForCurrentIndex sets the shown sprite and Map. A random choice is resolved
 * only when the room is created. Room creation failures arrive through a matchmaking event that is
 * subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class MultiplayerCreateRoomMenuController : IButtonListener 
{
	[SerializeField]
	private TextMesh _passwordTextMesh;
	
	[SerializeField]
	private GameObject _passwordPlaceholder;
	
	[SerializeField]
	private tk2dAnimatedSprite _levelSprite;
	
	[SerializeField]
	private GameObject _roomMenuPrefab;
	
	[SerializeField]
	private GameObject _questionMark;
	
	/// <summary>
	/// Not changed by selecting the random entry; it keeps the last concrete map until GetRandomMap
	/// replaces it on creation.
	/// </summary>
	public MatchMakingMap Map { get; set; }
	
	private int _mapIndex;
	
	private enum SelectableMap
	{
		Field,
		Canyon,
		Jungle,
        RandomMap
	}
	
	private SelectableMap[] _selectableMaps;
	
	

	/// <summary>
	/// level becomes the index of the first level with zero progress, or the last index if none
	/// has. One map is unlocked per ten levels, plus Field and a random slot: level 12 gives 12 /
	/// 10 + 2 = 3 entries, namely Field, Canyon and RandomMap.
	/// </summary>
	void Awake()
	{
		_mapIndex = 0;
		MatchMaking.Instance.MatchmakingCreateRoomFailed += CreateGameFailed;
		
		int level = 0;
		for(int i = 0; i < DataManager.Instance.LevelProgress.Count; i++)
		{
			level = i;
			if(DataManager.Instance.LevelProgress[i] == 0) break;
		}
		
		//because arrays can't access the one greater than their count and we are now dealing with normally 0-29
		if(level == 3) level--;
		
        // The loop fills every slot but the last, so the enum order must match the unlock order.
        _selectableMaps = new SelectableMap[(level / 10) + 2];
		for (int i = 0; i < _selectableMaps.Length - 1; i++)
		{
			switch(i)
			{
				case (int)SelectableMap.Field:
					_selectableMaps[i] = SelectableMap.Field;
					break;
				case (int)SelectableMap.Canyon:
					_selectableMaps[i] = SelectableMap.Canyon;
					break;
                case (int)SelectableMap.Jungle:
					_selectableMaps[i] = SelectableMap.Jungle;
					break;
				default:
					Debug.LogError("no map for index: " + i + " for level: " + level + ". Did you forget to add it to this list?");
					break;
			}
		}
		
        //this has to be last so that it doesn't mix the indexes up
        _selectableMaps[_selectableMaps.Length - 1] = SelectableMap.RandomMap;
	}

	/// <summary>
	/// The event lives on the matchmaking singleton, so leaving it subscribed would keep calling
	/// into a destroyed menu.
	/// </summary>
	void OnDestroy()
	{
		MatchMaking.Instance.MatchmakingCreateRoomFailed -= CreateGameFailed;
	}
	
	private void CreateGameFailed()
	{
		GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		errorPopup.transform.parent = transform;
		errorPopup.transform.localPosition = new Vector3(0, 0, -4);
		MatchMakingErrorPopupMenu matchErrorComponent = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
		matchErrorComponent.ErrorMessage = "Error creating room.";
	}
	
	public override void ButtonUnpressed (GUIButton button)
	{
		switch(button.name)
		{
            case "CreateRoomButton":

              // A random pick is resolved to a concrete map here so the room and the room menu
              // both get the same map.
              if( _selectableMaps[_mapIndex] == SelectableMap.RandomMap)
              {
                  Map = GetRandomMap();
              }

              MatchMaking.Instance.CreateCustomRoom(DataManager.Instance.UserSelectedName, _passwordTextMesh.text, Map, FortressGameManager.Instance.InvitedGamerTag);


              GameObject roomMenu = Instantiate(_roomMenuPrefab) as GameObject;
              roomMenu.transform.parent = transform;
              roomMenu.transform.localPosition = new Vector3(0, 0, -2);

              MultiplayerRoomMenuController roomComponent = roomMenu.GetComponent<MultiplayerRoomMenuController>();
              roomComponent.ShowThisPlayerAsMaster();
              roomComponent.SetMap(Map);
              roomComponent.RoomName = DataManager.Instance.UserSelectedName;
              roomComponent.Password = _passwordTextMesh.text;
              roomComponent.ThisIsMaster = true;

              break;  
                 
			case "CancelButton":

                // Clears the invite state set before this menu opened, so the next match is not
                // treated as an invite.
                FortressGameManager.Instance.IsInviteMatch = false;
                FortressGameManager.Instance.IsInvitedToMatch = false;
                FortressGameManager.Instance.InvitedGamerTag = null;
                FortressGameManager.Instance.InviterGamerTag = null;

				Destroy(gameObject);
				break;
			case "inputPasswordButton":
				// Clears the field before prompting, so cancelling the prompt leaves the room with
				// no password.
				_passwordPlaceholder.SetActive(false);
				_passwordTextMesh.text = string.Empty;
			  
				StopAllCoroutines();

				EtceteraAndroidManager.promptFinishedWithTextEvent += PasswordInputFinished;
        		EtceteraAndroidManager.promptCancelledEvent += PasswordInputCancelled;
				
        		EtceteraAndroid.showAlertPrompt("Set Password", "password", "password", string.Empty, "Okay", "Cancel");
				break;
			case "LeftArrowButton":
				LeftButtonPressed();
				break;
			case "RightArrowButton":
				RightButtonPressed();
				break;
				
		}
	}
	
	/// <summary>
	/// Wraps from the first entry to the last, the random slot, and RightButtonPressed wraps from
	/// the last back to 0.
	/// </summary>
	private void LeftButtonPressed()
	{
		if(_mapIndex == 0)
		{
			_mapIndex = _selectableMaps.Length - 1;
		}
		else
		{
			_mapIndex--;
		}

        ShowMapForCurrentIndex();
	}

    private void RightButtonPressed()
    {
        if(_mapIndex == _selectableMaps.Length - 1)
        {
            _mapIndex = 0;
        }
        else
        {
            _mapIndex++;
        }

        ShowMapForCurrentIndex();
    }

    private void ShowMapForCurrentIndex()
    {
        _questionMark.SetActive(false);

        switch(_selectableMaps[_mapIndex])
        {
            case SelectableMap.Field:
                _levelSprite.clipId = _levelSprite.GetClipIdByName("Field");
                Map = MatchMakingMap.Field;
                break;
            case SelectableMap.Canyon:
                _levelSprite.clipId = _levelSprite.GetClipIdByName("Canyon");
                Map = MatchMakingMap.Canyon;
                break;
            case SelectableMap.Jungle:
                _levelSprite.clipId = _levelSprite.GetClipIdByName("Jungle");
                Map = MatchMakingMap.Jungle;
                break;
            case SelectableMap.RandomMap:
                _questionMark.SetActive(true);
                _levelSprite.clipId = _levelSprite.GetClipIdByName("All");
                break;
            default:
                Debug.LogError("Invalid selectable map: " + _selectableMaps[_mapIndex] + ". Did you forget to add it to this list?");
                break;
        }

        _levelSprite.Play();
    }

    /// <summary>
    /// Uses the same unlock count as Awake. Random.Range with int bounds excludes the upper one, so
    /// level 12 gives 0 or 1, meaning Field or Canyon, and the random slot itself can never come
    /// up.
    /// </summary>
    private MatchMakingMap GetRandomMap()
    {
        int level = 0;
        for(int i = 0; i < DataManager.Instance.LevelProgress.Count; i++)
        {
            level = i;
            if(DataManager.Instance.LevelProgress[i] == 0) break;
        }

        int randomValue = Random.Range(0, 1 + (level / 10));
        
        switch (randomValue)
        {
            case (int)SelectableMap.Field:
                return MatchMakingMap.Field;
            case (int)SelectableMap.Canyon:
                return MatchMakingMap.Canyon;
            case (int)SelectableMap.Jungle:
                return MatchMakingMap.Jungle;
            default:
                Debug.LogError("random value is too high: " + randomValue + ". Did you forget to add a map to this list?");
                break;
        }

        return MatchMakingMap.Field;
    }
	
	/// <summary>
	/// Over 20 characters it prompts again and keeps both handlers subscribed, so the new answer
	/// returns here. Only an accepted password or a cancel removes them.
	/// </summary>
	private void PasswordInputFinished(string text)
	{
		if(text.Length <= 20)
		{
			_passwordTextMesh.text = text;
			EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        	EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
		}
		else
		{
			EtceteraAndroid.showAlertPrompt("Password must be 20 characters or less", "password", "password", string.Empty, "Okay", "Cancel");
		}
	}
	
	private void PasswordInputCancelled()
	{
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
	}
}
