using System.Collections;
using UnityEngine;

/// <summary>
/// The words and voice clips of the tutorials, read from the "TutorialScript" data file:
/// {"Oliver": {"PickupWeapon": {"text": [...], "audio": [...]}}}; a step may have several lines.
/// The tutorial manager lives on its object.
/// </summary>
public class TutorialScriptController : MonoBehaviour
{
	private static TutorialScriptController _instance;

	[SerializeField] private string _scriptFile = "TutorialScript";

	private Hashtable _script;

	/// <summary>
	/// Made on first use in a scene.
	/// </summary>
	public static TutorialScriptController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("TutorialScriptController").AddComponent<TutorialScriptController>();
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Line index of the step's text; empty when the script has none.
	/// </summary>
	public string GetCurrentStateText(Tutorial tutorial, TutorialState state, int index)
	{
		return GetLine(tutorial, state, "text", index);
	}

	/// <summary>
	/// The voice clip of line index of the step; empty when the script has none.
	/// </summary>
	public string GetCurrentStateAudio(Tutorial tutorial, TutorialState state, int index)
	{
		return GetLine(tutorial, state, "audio", index);
	}

	private string GetLine(Tutorial tutorial, TutorialState state, string kind, int index)
	{
		if (_script == null)
		{
			_script = ReadFromJson.Read(_scriptFile) ?? new Hashtable();
		}
		Hashtable steps = _script[tutorial.ToString()] as Hashtable;
		Hashtable step = steps != null ? steps[state.ToString()] as Hashtable : null;
		ArrayList lines = step != null ? step[kind] as ArrayList : null;
		if (lines == null || index < 0 || index >= lines.Count)
		{
			return string.Empty;
		}
		return lines[index] as string;
	}
}
