using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client;

/// <summary>
/// The story dialogs of the campaign levels: hands a level its "pre" and "post" dialog and runs one
/// on screen until the player taps or its reading time is over. While a dialog runs the HUD and
/// the heroes hold still.
/// </summary>
public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// One dialog of one campaign level.
	/// </summary>
	[Serializable]
	public class LevelDialog
	{
		public int Campaign = 1;
		public int Level = 1;
		public string Key = "pre";
		public string Text = string.Empty;
	}

	private static DialogManager _instance;

	[SerializeField]
	private List<LevelDialog> _dialogs = new List<LevelDialog>();

	[SerializeField]
	private TextMesh _dialogText;

	[SerializeField]
	private float _minimumSeconds = 2f;

	[SerializeField]
	private float _secondsPerCharacter = 0.05f;

	public bool IsRunningDialog { get; private set; }

	/// <summary>
	/// The scene's dialog manager, or one made on first use.
	/// </summary>
	public static DialogManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("DialogManager").AddComponent<DialogManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		Show(false);
	}

	/// <summary>
	/// The dialog of this key ("pre" or "post") for the campaign level being played, or null.
	/// </summary>
	public Statement GetCurrentDialog(string key)
	{
		int campaign = CampaignManager.Instance.CurrentCampaign;
		int level = CampaignManager.Instance.CurrentLevel;
		foreach (LevelDialog dialog in _dialogs)
		{
			if (dialog.Campaign == campaign && dialog.Level == level && dialog.Key == key)
			{
				return new Statement { Text = dialog.Text };
			}
		}
		return null;
	}

	public void RunDialog(Statement statement)
	{
		StopAllCoroutines();
		StartCoroutine(RunDialogRoutine(statement));
	}

	private IEnumerator RunDialogRoutine(Statement statement)
	{
		IsRunningDialog = true;
		if (_dialogText != null)
		{
			_dialogText.text = statement.Text;
		}
		Show(true);

		// Real time, so the dialog ends while the game is paused too.
		float endTime = Time.realtimeSinceStartup + Mathf.Max(_minimumSeconds, statement.Text.Length * _secondsPerCharacter);
		yield return null;
		while (Time.realtimeSinceStartup < endTime && !Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		Show(false);
		IsRunningDialog = false;
	}

	private void Show(bool visible)
	{
		foreach (Renderer dialogRenderer in GetComponentsInChildren<Renderer>())
		{
			dialogRenderer.enabled = visible;
		}
	}
}
