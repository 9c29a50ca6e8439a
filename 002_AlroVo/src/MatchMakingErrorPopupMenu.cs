/*
 * Popup that shows a matchmaking error message and destroys its own GameObject after DisplayTime
 * seconds.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

public class MatchMakingErrorPopupMenu : MonoBehaviour {

	[SerializeField] private TextMesh _errorMessage;

	private float _displayTime = 5f;

	public String ErrorMessage
	{
		get {
			return _errorMessage.text;
		}
		set {
			_errorMessage.text = value;
		}
	}

	public float DisplayTime
	{
		get {
			return _displayTime;
		}
		set {
			_displayTime = value;
		}
	}

	void Start() {
		StartCoroutine(WaitAndDestroy());
	}

	IEnumerator WaitAndDestroy() {
		// Real time keeps running while Time.timeScale is 0, so the popup still closes when the
		// game is paused; DisplayTime has to be set before Start runs.
		float closeTime = Time.realtimeSinceStartup + _displayTime;

		while(closeTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}

		Destroy(gameObject);
	}
}
