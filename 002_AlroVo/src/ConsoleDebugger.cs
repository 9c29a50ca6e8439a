/*
 * Provides an in-game console, toggled with the backquote key, that each OnGUI pass draws as a
 * focused input field above a scrolling transcript. On Return, the line is split on spaces. The
 * first token goes to ConsoleManager as the command name and the rest as options, and both the
 * echoed input and the result are appended to the transcript. Start must run before OnGUI, since
 * it creates the lists.
 */
using UnityEngine;
using System.Collections.Generic;

using SkyVuEngine.Core;
using SkyVuEngine.Core.Console;

public class ConsoleDebugger : MonoBehaviour {
	private bool _isOpen = false;

	private List<string> _history;
	private List<string> _commandHistory;
	private string _text;
	private int _index;

	/// <summary>
	/// Counts transcript lines, including every line of multi-line results, and sizes the scroll
	/// content at 15 pixels per line plus two spare lines.
	/// </summary>
	private int _lines = 0;
	[SerializeField]
	private GUIStyle _boxStyle;
	private Vector2 _scrollPosition;

	void Start () {
		Command exit = new Command() {
			Name = "exit", Info = "Closes the console debugger.",
			ExecuteCommand = new Command.Execute(ExitConsole)};
		ConsoleManager.Instance.RegisterCommand(exit);
            
		_history = new List<string>();
		_commandHistory = new List<string>();
		_text = string.Empty;
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.BackQuote)) _isOpen = !_isOpen;
	}

	void OnGUI() {
		if (_isOpen) {
			GUI.SetNextControlName("ConsoleIn");
			_text = GUI.TextField(new Rect(15, Screen.height - 45, Screen.width - 30, 30), _text);

			if (GUI.GetNameOfFocusedControl() == string.Empty) {
				GUI.FocusControl("ConsoleIn");
			}

			if (Event.current.type == EventType.KeyUp) {
				if (Event.current.keyCode == KeyCode.Return) {
					string[] tokens = _text.Split(' ');

					if (tokens.Length > 0) {
						_history.Add("> " + _text);
						_lines++;
						_commandHistory.Add(_text);
						// Setting the index one past the end means the next Up arrow recalls the
						// command just entered.
						_index = _commandHistory.Count;

						// Everything after the command name becomes options: "spawn Bat Gate"
						// gives the name "spawn" and the options ["Bat", "Gate"].
						string[] options = new string[tokens.Length - 1];
						for (int i = 0; i < options.Length; i++) {
							options[i] = tokens[i + 1];
						}

						string executionResult = ConsoleManager.Instance.ExecuteCommand(tokens[0], options);
						_lines += executionResult.Split('\n').Length;
						_history.Add(executionResult);
					}

					_text = string.Empty;
					// A very large offset makes the scroll view show the end of the transcript,
					// where the newest output is.
					_scrollPosition.y = int.MaxValue;
				}

				if (Event.current.keyCode == KeyCode.UpArrow && _index > 0) {
					_index--;
					_text = _commandHistory[_index];
				}
				if (Event.current.keyCode == KeyCode.DownArrow) {
					if (_index < _commandHistory.Count - 1) {
						_index++;
						_text = _commandHistory[_index];
					}
					else {
						_index = _commandHistory.Count;
						_text = string.Empty;
					}
				}
			}

			string combined = string.Empty;
			for (int i = 0; i < _history.Count; i++) {
				combined += _history[i] + '\n';
			}
			_scrollPosition = GUI.BeginScrollView(new Rect(15, 15, Screen.width - 30, Screen.height - 90), _scrollPosition, new Rect(0, 0, Screen.width - 30, 15 * (_lines + 2)));

			GUI.backgroundColor = new Color(1f, 1f, 1f, 0.5f);

			GUI.Box(new Rect(15, 15, Screen.width - 30, 15 * (_lines + 2)), combined, _boxStyle);

			GUI.EndScrollView();
		}
	}

	private string ExitConsole(string[] options) {
		_isOpen = false;
		return "Bye!\n";
	}
}
