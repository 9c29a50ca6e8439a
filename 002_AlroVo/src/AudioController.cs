/*
 * Runs a single audio hub that survives scene loads. It has three serialized sources for music,
 * effects and voice, and a cache of clips loaded from Resources by name, each with its last play
 * time for cooldowns. It also keeps cloned looping sources keyed by a caller-chosen identifier.
 * Start keeps only the first live instance, creates the caches, starts the menu theme and ties
 * mute state to the GameOptions toggles. LoadSound must be called for a name before
 * PlayCachedSound, PlayCachedVoice or LoopCachedSound can use it; otherwise they do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioController : MonoBehaviour {
	/// <summary>
	/// Check if the given profile exists in the Profiles array
	/// </summary>
	/// <param name="profile">The profile to check (e.g. "monkey_bloon")</param>
	public bool HasProfile(string profile) {
		// A linear search over the list of profile strings.
		return _profiles.Contains(profile);
	}
	
	/// <summary>
	/// Adds the given profile to the Profiles list
	/// </summary>
	public void AddProfile(string profile) {
		if(!HasProfile(profile)) {
			_profiles.Add(profile);
		}
	}
	
	/// <summary>
	/// Assigned in Start, so Instance is null until the first controller's Start has run.
	/// </summary>
	static AudioController _instance;
	List<string> _profiles = new List<string>();

	/// <summary>
	/// Holds the same keys as _cachedSounds. Both stay null until Start, so the cache methods need
	/// Start to have run.
	/// </summary>
	Dictionary<string, float> _timeLastPlay;
	Dictionary<string, AudioClip> _cachedSounds;
	/// <summary>
	/// Maps each caller identifier to a clone of the effects source's object playing one clip on
	/// loop.
	/// </summary>
	Dictionary<string, AudioSource> _loopingSounds = new Dictionary<string, AudioSource>();
	
	[SerializeField]
	private AudioSource _musicAudio;
	
	[SerializeField]
	private AudioSource _effectsAudio;
	
	[SerializeField]
	private AudioSource _voiceAudio;
	
	[SerializeField]
	private int delay;
	
	AudioClip _tempVoiceClip;
	
	#region Instance
	public static AudioController Instance {
		get { return _instance; }
	}
	#endregion
	
	#region Instantiate statics/options and check class count
	/// <summary>
	/// Instantiate statics/options and check class count
	/// </summary>
	void Start() {
		// A later copy, for example from reloading a scene that contains one, removes itself, so
		// only the first instance stays.
		if (_instance != null && _instance.gameObject != null) {
				Destroy(gameObject);
				return;
		}
		_instance = this;
		_cachedSounds = new Dictionary<string, AudioClip>();
		_timeLastPlay = new Dictionary<string, float>();
		
		ThemeLoadAndPlay("MainMenuMusic");
	
		GameOptions.Instance.OnMusicChange += HandleMusicChange;
		GameOptions.Instance.OnVoiceChange += HandleVoiceChange;
		GameOptions.Instance.OnSoundChange += HandleEffectsChange;
		// Applies the current option values once, so the sources match the options without waiting
		// for a change event.
		HandleMusicChange(GameOptions.Instance.MusicOn);
		HandleVoiceChange(GameOptions.Instance.VoiceOn);
		HandleEffectsChange(GameOptions.Instance.SoundOn);
		
		DontDestroyOnLoad(gameObject);
	}
	#endregion

	#region Turns audio on or off based on a parameter
	/// <summary>
	/// Turns audio on or off based on a parameter
	/// </summary>
	void HandleMusicChange(bool change) {
       _musicAudio.mute = !change;
	}
	void HandleVoiceChange(bool change) {
       _voiceAudio.mute = !change;
	}
	
	void HandleEffectsChange(bool change) {
       _effectsAudio.mute = !change;
		
		// Looping clones are cloned from _effectsAudio, so they start with its mute state; this
		// keeps existing ones in step.
		foreach(AudioSource source in _loopingSounds.Values) {
			source.mute = !change;
		}
	}
	#endregion

	#region GetAudioClipByName
	public void PlayCachedVoice(List<string> clips) {
		    if(clips == null || clips.Count == 0) {
				return;
			}
			
			// The integer Range excludes its upper bound, so the index is 0 to Count-1.
			int randomIndex = UnityEngine.Random.Range(0, clips.Count);
			PlayCachedVoice(clips[randomIndex]);
	}
	   
	public void StopAndUnloadVoice() {
			StopVoiceAudio();
			_tempVoiceClip = null;
	}
	
	public void LoadAndPlayVoice(string clipName) {
		    if(clipName != string.Empty) {
		    	// Kept in a field so StopAndUnloadVoice can drop the reference after stopping.
		    	_tempVoiceClip = Resources.Load(clipName) as AudioClip;
		    	if(_tempVoiceClip != null) {
					PlayAudioVoice(_tempVoiceClip);
				}
		    }
	}
	
	public void PlayCachedVoice(string clipName, float cooldownTime = 0.1f) {
		if(clipName == string.Empty) {
				return;
		}
		
		if(_cachedSounds.ContainsKey(clipName)) {
			// Voice and effect calls share _timeLastPlay, so one name is throttled across both.
			// For example, played at 5.00 with cooldown 0.1: at 5.05, 5.00 < 4.95 fails and the
			// call is skipped; at 5.20 it plays.
			if(_timeLastPlay[clipName] < Time.time - cooldownTime) {
				PlayAudioVoice(_cachedSounds[clipName]);
				_timeLastPlay[clipName] = Time.time;
			}
		}
	}
	
	public void PlayCachedSound(List<string> clips) {
	    if(clips == null || clips.Count == 0) {
			return;
		}
		
		int randomIndex = UnityEngine.Random.Range(0, clips.Count);
		PlayCachedSound(clips[randomIndex]);
		}

	public void PlayCachedSound(string clipName, float cooldownTime = 0.1f) {
		if(clipName == string.Empty) {
				return;
		}
		
		if(_cachedSounds.ContainsKey(clipName)) {
			if(_timeLastPlay[clipName] < Time.time - cooldownTime) {
				PlayAudioEffect(_cachedSounds[clipName]);
				_timeLastPlay[clipName] = Time.time;
			}
		}
	}
	
	#region Loop Sounds
	/// <summary>
	/// The default volume of 2 is outside 0..1, so the clone keeps the effects source's volume.
	/// Dictionary.Add throws if the identifier is already looping, so stop it first.
	/// </summary>
	public void LoopCachedSound(string identifier, string clipName, float volume = 2) {
		if(_cachedSounds.ContainsKey(clipName)) {

			GameObject go = Instantiate(_effectsAudio.gameObject) as GameObject;
			AudioSource source = go.GetComponent<AudioSource>();
			source.loop = true;
			source.clip = _cachedSounds[clipName];
			if(volume >= 0f && volume <= 1f) {
				source.volume = volume;
			}
			source.Play ();
			
			_loopingSounds.Add(identifier, source);
		}
	}
	
	public void StopLoopedSound(string identifier) {
		if(_loopingSounds.ContainsKey(identifier)) {
			AudioSource source = _loopingSounds[identifier];
			// The entry is removed below even when its source object is already gone.
			if(source != null && source.gameObject != null) {
				source.Stop();
				Destroy (source.gameObject);
			}
			_loopingSounds.Remove(identifier);
		}
	}
	#endregion
	
	public void ClearCachedSounds(){
		_cachedSounds.Clear();
		_timeLastPlay.Clear();
		// Profiles are cleared together with the sound cache.
		_profiles.Clear();
	}
	
	public void RemoveCachedSound(string clipName) {
		if(_cachedSounds.ContainsKey(clipName)) {
			_cachedSounds.Remove(clipName);
			_timeLastPlay.Remove(clipName);
		}
	}
	
	public void LoadSound(string clipName) {
		if(clipName == string.Empty) {
				return;
		}
		if(_cachedSounds.ContainsKey(clipName)) {
			return;
		}
		
		AudioClip clip = Resources.Load(clipName) as AudioClip;
		if(clip != null) {
			_cachedSounds.Add(clipName, clip);
			// The -1 start value lets the first play pass the cooldown check.
			_timeLastPlay.Add (clipName, -1f);
		}
	}
	#endregion
	#region Sound/Voice Control
	
	void Update () {
	}
	
	public void SetEffectVolume(float volume) {
		// Negative volumes become 0; other values are passed through unchanged.
		if(volume < 0f) {
			volume = 0f;
		}
		_effectsAudio.volume = volume;
	}
	
	public float MusicVolume{ get { return _musicAudio.volume; } }
	
	public void SetMusicVolume(float volume) {
		if(volume < 0f) {
			volume = 0f;
		}
		_musicAudio.volume = volume;
	}
	
	public void SetVoiceVolume(float volume) {
		if(volume < 0f) {
			volume = 0f;
		}
		_voiceAudio.volume = volume;
	}
	
	public void StopVoiceAudio() {
		_voiceAudio.Stop();
	}
	
	
	
	#region Play Audios
	public void PlayAudioEffect(AudioClip audioTitle) {
		// PlayOneShot lets overlapping clips mix on one source, and stopping that source cuts them
		// all.
		_effectsAudio.PlayOneShot(audioTitle);
	}
	public void PlayAudioVoice(AudioClip audioTitle) {
		_voiceAudio.PlayOneShot(audioTitle);
	}
	#endregion
	
	#region Play Random Audios
	public void PlayRandomAudioEffect(AudioClip[] audioTitles) {
		PlayAudioEffect(PickRandomClipFromArray(audioTitles));
	}
	#endregion
	
	
	#region Stop/Mute all audio
	
	public void StopAllAudio(){
		_effectsAudio.Stop();
		_musicAudio.Stop();
		_voiceAudio.Stop();
	}
	public void mute(){
		_effectsAudio.mute = true;
		_musicAudio.mute = true;
		_voiceAudio.mute = true;
	}
	#endregion
	
	public void ThemeLoadAndPlay(string audioTheme){
       
		// Skips reloading when a clip with this name is already assigned, so the current theme is
		// not restarted.
		if(_musicAudio.clip == null || _musicAudio.clip.name != audioTheme) {
			AudioClip clip = Resources.Load(audioTheme) as AudioClip;
			//do not play music for null clips, or if the audio clip is already there.
			if(clip != null) {
				_musicAudio.Stop();
				_musicAudio.clip = clip;
				_musicAudio.Play();
				_musicAudio.loop = true;
			}
		}
	}
	#endregion
	public IEnumerator LimitTalkAmount(AudioClip audioTitle)
	{
		_voiceAudio.PlayOneShot(audioTitle);
		// Plays the clip, then holds a caller that yields on this coroutine for the clip length
		// plus delay seconds.
		yield return new WaitForSeconds(audioTitle.length + delay);			
	}
	
	public static AudioClip PickRandomClipFromArray(AudioClip[] clips) {
		// An empty array returns null, which is then passed on to PlayOneShot by
		// PlayRandomAudioEffect.
		if(clips.Length <= 0) {
			return null;
		}
		
		if(clips.Length == 1) {
			return clips[0];
		}
		float randNum = UnityEngine.Random.value; // gives you a 0.0 <-> 1.0 float
		// Scales the random fraction to an index. For example, 0.6 with 3 clips gives 1.8, which
		// truncates to index 1.
		randNum *= clips.Length; // my list count
		int index = (int)randNum; // the int index into the list
		return clips[index];
	}
	
	void OnDestroy() {
		// A duplicate that destroyed itself also runs this. Removing handlers it never added
		// leaves the first instance's subscriptions in place.
		GameOptions.Instance.OnMusicChange -= HandleMusicChange;
		GameOptions.Instance.OnVoiceChange -= HandleVoiceChange;
		GameOptions.Instance.OnSoundChange -= HandleEffectsChange;
	}
}
