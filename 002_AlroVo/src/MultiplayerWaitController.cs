/*
 * Skill-matching wait popup, reachable through a static Instance while it is alive. XButton stops
 * matching before exiting, and HideXButton lets other code take that option away.
 */
using UnityEngine;

public class MultiplayerWaitController :  PopupMenuController
{
	[SerializeField]
	private GameObject _xButton;
	
	public static MultiplayerWaitController Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}
			
	private void OnDestroy()
	{
		Instance = null;
	}
	
	public void HideXButton()
	{
		_xButton.SetActive(false);
	}
	
	public override void ButtonUnpressed(GUIButton button)
	{
		if(button.name.Contains("XButton"))
		{
			MatchMaking.Instance.StopSkillMatching();
			Exit();
		}
	}
}
