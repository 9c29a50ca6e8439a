/*
 * Shows a description dropdown for one of three multiplayer modes when that mode's button is
 * released, and on Play puts the game into online multiplayer and opens a waiting popup. Start
 * records the world positions of the three mode buttons, and ResetPositions puts them back
 * whenever the open dropdown is destroyed. Every release in ButtonUnpressed first closes any open
 * dropdown and turns the hidden renderers back on. Then the button's name picks what to open, and
 * _selectedMode carries the last opened mode over to the Play branch.
 */
using UnityEngine;

public class GameModesMenuController : PopupMenuController 
{
	#region Serialized Fields
	
	[SerializeField] private GameObject _conquestButton;
	[SerializeField] private GameObject _defenderButton;
	[SerializeField] private GameObject _gathererButton;
	[SerializeField] private Vector3 _offset;
	/// <summary>
	/// Renderers turned off while a mode dropdown is open and turned back on at the start of the
	/// next button release.
	/// </summary>
	[SerializeField] private Renderer[] _hideOnPress;
	
	#endregion
	#region Non-Serialized Fields

	/// <summary>
	/// The one dropdown currently open, or null; if set, it is destroyed at the start of the next
	/// release.
	/// </summary>
	GameObject _dropDown;
	/// <summary>
	/// Stays set after its dropdown closes, so a later Play release still sees the mode.
	/// </summary>
	string _selectedMode = "";

	Vector3 _conquestPostion;
	Vector3 _defenderPosition;
	Vector3 _gathererPosition;
	
	#endregion

	#region Unity Methods

	/// <summary>
	/// Captures the world positions once, as the values ResetPositions restores.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
		
		_conquestPostion = _conquestButton.transform.position;
		_defenderPosition = _defenderButton.transform.position;
		_gathererPosition = _gathererButton.transform.position;
	}

	#endregion

	#region Class Instance Methods
	public override void ButtonPressed (GUIButton button)
	{
	}

	public override void ButtonUnpressed (GUIButton button)
	{
		if (_dropDown != null)
		{
			Destroy(_dropDown);
			ResetPositions();
		}
		
		foreach (Renderer hiddenRenderer in _hideOnPress)
		{
			hiddenRenderer.enabled = true;
		}
		
		// The name checks are separate ifs, not else-ifs, so a name containing several keys runs
		// each matching branch in this order.
		if (button.name.Contains("XButton"))
		{
			Exit ();
		}
		
		if (button.name.Contains("EscapeDropdown"))
		{

		}
		
		if (button.name.Contains("ConquestMode"))
		{
			_dropDown = Instantiate (Resources.Load ("MultiplayerDropDown")) as GameObject;
			// All three mode branches parent the dropdown to the conquest button, so every
			// description opens at the same local offset under it.
			_dropDown.transform.parent = _conquestButton.transform;
			_dropDown.transform.localPosition = new Vector3(0f, -90f, -21.634f);
			_selectedMode = "ConquestMode";
			
			foreach (Renderer hiddenRenderer in _hideOnPress)
			{
				hiddenRenderer.enabled = false;
			}

			_dropDown.GetComponentInChildren<WrappedTextMesh>().Text = "CONQUEST MODE" +
				"                             " +
					"Players choose to use their resources to build towers for defense or summon enemies in order" +
					" to attack their opponent.";
		}

		if (button.name.Contains("GrandGatherer"))
		{
			_selectedMode = "GrandGatherer";
			_dropDown = Instantiate (Resources.Load ("MultiplayerDropDown")) as GameObject;
			_dropDown.transform.parent = _conquestButton.transform;
			_dropDown.transform.localPosition = new Vector3(0f, -90f, -21.634f);
			
			foreach (Renderer hiddenRenderer in _hideOnPress)
			{
				hiddenRenderer.enabled = false;
			}

			_dropDown.GetComponentInChildren<WrappedTextMesh>().Text = "GRAND GATHERER" +
				"                             " +
					"Player with the highest resources at the end of the time period wins.";
		}
		
		if (button.name.Contains("MasterDefender"))
		{
			_selectedMode = "MasterDefender";
			_dropDown = Instantiate (Resources.Load ("MultiplayerDropDown")) as GameObject;
			_dropDown.transform.parent = _conquestButton.transform;
			_dropDown.transform.localPosition = new Vector3(0f, -90f, -21.634f);
			
			foreach (Renderer hiddenRenderer in _hideOnPress)
			{
				hiddenRenderer.enabled = false;
			}

			_dropDown.GetComponentInChildren<WrappedTextMesh>().Text = "MASTER DEFENDER" +
				"                             " +
					"Players face the exact same AI waves / enemies. This mode's victor is the last man standing.";
		}

		// The dropdown was already closed above, so Play works from _selectedMode alone; if no
		// mode dropdown was ever opened it is empty, none of the branches below run, and the
		// waiting popup still opens.
		if (button.name.Contains("PlayButton"))
		{		
			// The mode recorded when its dropdown was opened decides which mode branch runs.
			string modeName = _selectedMode;
			
			// All three branches set the same values: offline mode off, and both game type and
			// game mode set to Multiplayer.
			if (modeName.Contains("ConquestMode"))
			{
				PhotonNetwork.offlineMode = false;
				FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Multiplayer;
				FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Multiplayer;
			}
			
			else if (modeName.Contains("MasterDefender"))
			{
				PhotonNetwork.offlineMode = false;
				FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Multiplayer;
				FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Multiplayer;
			}

			else if (modeName.Contains("GrandGatherer"))
			{
				PhotonNetwork.offlineMode = false;
				FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Multiplayer;	
				FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Multiplayer;
			}
			
			// Parented to this menu's parent rather than to this menu, at a fixed local position.
			GameObject waitingPrefab = Instantiate (Resources.Load ("MultiplayerWaitDropDown")) as GameObject;
			waitingPrefab.transform.parent = this.transform.parent;
			waitingPrefab.transform.localPosition = new Vector3(478f, -216f, -2f);
			
			Exit ();
		}
	}
	
	void ResetPositions()
	{
		_conquestButton.transform.position = _conquestPostion;
		_defenderButton.transform.position = _defenderPosition;
		_gathererButton.transform.position = _gathererPosition;
	}
	
	#endregion
}
