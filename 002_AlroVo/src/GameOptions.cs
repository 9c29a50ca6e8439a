using System;
using UnityEngine;

/// <summary>
/// The player's options, kept across scenes: music, sound effects, voice and dialogue switches,
/// each telling its listeners when it changes, and the game speed. DataManager loads them from the
/// saved options and saves them back.
/// </summary>
public class GameOptions : MonoBehaviour
{
	private static GameOptions _instance;

	private bool _musicOn = true;
	private bool _soundOn = true;
	private bool _voiceOn = true;
	private bool _dialogueOn = true;
	private GameSpeed _gameSpeed = GameSpeed.Normal;

	public static GameOptions Instance
	{
		get { return _instance; }
	}

	public event Action<bool> OnMusicChange;
	public event Action<bool> OnSoundChange;
	public event Action<bool> OnVoiceChange;

	public bool MusicOn
	{
		get { return _musicOn; }
		set
		{
			_musicOn = value;
			if (OnMusicChange != null)
			{
				OnMusicChange(value);
			}
		}
	}

	public bool SoundOn
	{
		get { return _soundOn; }
		set
		{
			_soundOn = value;
			if (OnSoundChange != null)
			{
				OnSoundChange(value);
			}
		}
	}

	public bool VoiceOn
	{
		get { return _voiceOn; }
		set
		{
			_voiceOn = value;
			if (OnVoiceChange != null)
			{
				OnVoiceChange(value);
			}
		}
	}

	/// <summary>
	/// Whether the levels' story dialogues run.
	/// </summary>
	public bool DialogueOn
	{
		get { return _dialogueOn; }
		set { _dialogueOn = value; }
	}

	/// <summary>
	/// How fast play runs; a change during play takes effect at once, unless the game is paused.
	/// </summary>
	public GameSpeed GameSpeed
	{
		get { return _gameSpeed; }
		set
		{
			_gameSpeed = value;
			if (FortressGameManager.Instance != null && FortressGameManager.Instance.IsStarted && Time.timeScale != 0f)
			{
				Time.timeScale = SpeedScale(value);
			}
		}
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Ends a pause: time runs at the game speed, or at normal speed when useGameSpeed is false
	/// (the game speed is then applied later).
	/// </summary>
	public void ResetTimeScale(bool useGameSpeed = true)
	{
		Time.timeScale = useGameSpeed ? SpeedScale(_gameSpeed) : 1f;

		if (FortressGameManager.Instance != null)
		{
			FortressGameManager.Instance.IsPaused = false;
		}
	}

	private static float SpeedScale(GameSpeed speed)
	{
		switch (speed)
		{
			case GameSpeed.Fast:
				return 2f;
			case GameSpeed.Fastest:
				return 3f;
			default:
				return 1f;
		}
	}
}
