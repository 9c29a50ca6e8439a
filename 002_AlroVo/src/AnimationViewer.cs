/*
 * Draws an on-screen test panel for the tk2d sprite's animations and a set of audio clips. It
 * offers one button per animation clip, Pause/Resume, Reset, Stop Sounds, and a Loop and a Play
 * toggle for each audio clip. Start adds one AudioSource per clip to this object. The same index i
 * links _audioClips, _audioSources, _shouldPlayClip and _shouldLoopClip. Pressing an animation
 * button rewinds the sprite, plays that clip and starts every sound whose Play toggle is on.
 * Changing any toggle pauses all sources, applies the loop flags and rewinds the animation.
 */
using UnityEngine;

public class AnimationViewer : MonoBehaviour {
	[SerializeField]
	private tk2dAnimatedSprite _animatedSprite;
	[SerializeField]
	private AudioClip[] _audioClips;

	private bool _isPaused = false;
	private bool _hasStarted = false;
	/// <summary>
	/// These arrays run parallel to _audioClips and are only allocated in Start, so OnGUI must not
	/// run before Start.
	/// </summary>
	private bool[] _shouldPlayClip;
	private bool[] _shouldLoopClip;
	
	private AudioSource[] _audioSources;
	
	void Start() {
		_hasStarted = false;
		_isPaused = false;
		
		_shouldPlayClip = new bool[_audioClips.Length];
		_shouldLoopClip = new bool[_audioClips.Length];
		_audioSources = new AudioSource[_audioClips.Length];
		
		for (int i = 0; i < _audioClips.Length; i++){
			_audioSources[i] = gameObject.AddComponent<AudioSource>();
			_audioSources[i].clip = _audioClips[i];
		}
	}
	
	void OnGUI() {
		tk2dSpriteAnimationClip[] clips = _animatedSprite.anim.clips;
		GUI.enabled = true;
		for(int i = 0; i < clips.Length; ++i) {
			if(GUI.Button(new Rect(10, 10 + i * 40, 200, 30), clips[i].name)) {
				this.PlayAnimation(i);
				this.PlayAudio();
			}
		}
		
		if(GUI.Button(new Rect(220, 50, 200, 30), "Reset Animation")) {
			this.ResetAnimation();
			this.ResetAudio();
		}
		
		// Pause/Resume is greyed out until an animation button is pressed. While _hasStarted is
		// false the Pause label shows, even though ResetAnimation leaves _isPaused true.
		GUI.enabled = _hasStarted;
		if(!_isPaused || !_hasStarted) {
			if(GUI.Button(new Rect(220, 10, 200, 30), "Pause Animation")) {
				this.PauseAnimation();
				this.PauseAudio();
			}
		}
		else {
			if(GUI.Button(new Rect(220, 10, 200, 30), "Resume Animation")) {
				this.ResumeAnimation();
				this.ResumeAudio();
			}
		}
		
		GUI.enabled = true;
		if(GUI.Button(new Rect(220,  90, 200, 30), "Stop Sounds")) {
			this.ResetAudio();
		}
		
		float xLoopLabel = Screen.width - 290;
		float xPlayLabel = Screen.width - 250;
		float xClipNameLabel = Screen.width - 210;
		
		GUI.Label(new Rect(xLoopLabel, 10, 40, 20), "Loop");
		GUI.Label(new Rect(xPlayLabel, 10, 40, 20), "Play");
		GUI.Label(new Rect(xClipNameLabel, 10, 200, 20), "Audio Clip Name");
		
		// These small offsets centre the toggles and names under their column headings.
		xLoopLabel += 7;
		xPlayLabel += 5;
		xClipNameLabel += 10;
		
		
		
		
		bool changed = false;
		for(int i = 0; i < _audioClips.Length; i++) {
			bool newLoop = GUI.Toggle(new Rect(xLoopLabel, 40 + 30 * i, 20, 20), _shouldLoopClip[i], string.Empty);
			bool newPlay = GUI.Toggle(new Rect(xPlayLabel, 40 + 30 * i, 20, 20), _shouldPlayClip[i], string.Empty);
			GUI.Label(new Rect(xClipNameLabel, 40 + 30 * i, 190, 20), _audioClips[i].name);
			
			// Every row is still drawn and stored each frame; the flag only records whether any
			// toggle differed from last frame.
			changed = changed || newLoop != _shouldLoopClip[i] || newPlay != _shouldPlayClip[i];
			_shouldLoopClip[i] = newLoop;
			_shouldPlayClip[i] = newPlay;
		}
		
		if(changed) {
			this.UpdateAudioSources();
			// After a toggle change nothing plays again until an animation button is pressed,
			// because ResetAnimation clears _hasStarted and that disables Resume.
			this.ResetAnimation();
		}
	}
	
	
	private void PlayAnimation(int id) {
		// Rewinding first means each new clip starts from frame 0 and the flags are set fresh
		// below.
		this.ResetAnimation();
		
		//stops executation if resume is called and there is no animation to play
		_animatedSprite.Resume();
		_animatedSprite.Play(id);
		_hasStarted = true;
		_isPaused = false;
	}
	
	private void PauseAnimation() {
		//pause animation
		_animatedSprite.Pause();
		_isPaused = true;
	}
	
	private void ResumeAnimation() {
		//resume animation
		_animatedSprite.Resume();
		_isPaused = false;
	}
	
	private void ResetAnimation() {
		//pause, go to frame zero
		_animatedSprite.Pause();
		_animatedSprite.SetFrame(0);
		// Leaves the viewer in the not-started state, so OnGUI shows a disabled Pause button.
		_isPaused = true;
		_hasStarted = false;
	}
	
	private void UpdateAudioSources() {
		for(int i = 0; i < _audioSources.Length; i++) {
			_audioSources[i].Pause();
			// The loop flag takes effect on the next Play call from PlayAudio or ResumeAudio.
			_audioSources[i].loop = _shouldLoopClip[i];
		}
	}
	
	private void PlayAudio() {
		//play audio
		AudioListener.pause = false;
		// These are global listener settings, so every sound in the scene is unpaused and set to
		// half volume.
		AudioListener.volume = 0.5f;
		for(int i = 0; i < _audioSources.Length; i++) {
			if(_shouldPlayClip[i]) {
				_audioSources[i].Play();
			}				
		}
	}
	
	private void PauseAudio() {
		for(int i = 0; i < _audioSources.Length; i++) {
			_audioSources[i].Pause();
		}
	}
	
	private void ResumeAudio() {
		for(int i = 0; i < _audioSources.Length; i++) {
			if(_shouldPlayClip[i]) {
				_audioSources[i].Play();
			}
		}
	}
	
	private void ResetAudio() {
		for(int i = 0; i < _audioSources.Length; i++) {
			// Stop rewinds each source, unlike PauseAudio.
			_audioSources[i].Stop();
		}
	}
}
