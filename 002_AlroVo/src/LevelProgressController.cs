/*
 * Shows level progress as a bar scaled along x, together with an AlphaCutoffMeter set to the
 * remaining fraction, and places wave markers along the bar. SetUpWaveDurations fills in how long
 * each wave lasts. SetupWavesAndStart computes the gaps before each wave, places markers at the
 * cumulative gap percentages and starts timing. Update reads the arrays those two methods fill, so
 * both must run before waves are timed. Update then alternates between counting down a gap, which
 * advances the bar, and counting down a wave, which holds the bar still, until the last wave ends.
 */
using UnityEngine;

public class LevelProgressController : MonoBehaviour
{
	[SerializeField] private tk2dSprite _progressBar;
	/// <summary>
	/// Bar x scale at 100 percent.
	/// </summary>
	[SerializeField] private float _maxXScale;
	/// <summary>
	/// The local x where the bar begins; marker positions are computed from this value and the
	/// width.
	/// </summary>
	[SerializeField] private float _barStart;
	[SerializeField] private float _barWidth;

	[SerializeField] private AlphaCutoffMeter _alphaCutoffMeter;

	[SerializeField] private float _markerOffset;

	/// <summary>
	/// Kept in the range 0 to 100.
	/// </summary>
	private float _amountOfProgressPercent;
	private bool _shouldShowProgress;
	private GameObject[] _waveMarkers;

	private float _totalTime;
	private float _elapsedTime;
	
	/// <summary>
	/// Remaining time of each wave, counted down in place, so the array is used up as waves run.
	/// </summary>
	private float[] _waveDurations; //Only applies if wave approach is used
	/// <summary>
	/// Remaining gap before each wave, also counted down in place.
	/// </summary>
	private float[] _waveFrequencies;
	private int _currentWave;
	private bool _isInWave;

	public float AmountOfProgressPercent
	{
		get
		{
			return _amountOfProgressPercent;
		}
		set
		{
			_amountOfProgressPercent = value;
			UpdateProgress();
		}
	}

	public static LevelProgressController Instance { get; private set; }

	void Start()
	{
		Instance = this;

		_amountOfProgressPercent = 0f;
		UpdateProgress();
	}
	
	public void SetUpWaveDurations(float waveDuration, float durationIncrement, float maxDuration, int numberOfWaves) {
		_waveDurations = new float[numberOfWaves];
		for (int i = 0; i < numberOfWaves; i++) {
			// Example: duration 10, increment 5 and max 20 over four waves give 10, 15, 20, 20.
			float durationToSet = waveDuration + (durationIncrement * i);
			if (durationToSet > maxDuration) {
				durationToSet = maxDuration;	
			}
			_waveDurations[i] = durationToSet;			
		}
	}

	public void SetupWavesAndStart(float waveFrequency, float frequencyIncrement, float minFrequency, int numberOfWaves)
	{
		float totalTime = 0f;
		float[] waveTimes = new float[numberOfWaves];
		_waveFrequencies = new float[numberOfWaves];
		
		for (int i = 0; i < numberOfWaves; i++)
		{
			// Example: frequency 30, increment -5 and min 20 give gaps 30, 25, 20, 20. The
			// cumulative times are 30, 55, 75 and 95, so the markers sit at about 31.6, 57.9, 78.9
			// and 100 percent.
			float frequencyToSet = waveFrequency + (frequencyIncrement * i);
			if(frequencyToSet < minFrequency)
			{
				frequencyToSet = minFrequency;
			}

			if(i == 0) {
				waveTimes[i] = frequencyToSet;
			}
			else {
				waveTimes[i] = frequencyToSet + waveTimes[i - 1];
			}

			// The total counts only the gaps, so the bar reaches 100 percent when the last gap
			// ends, not after the last wave.
			totalTime += frequencyToSet;
			_waveFrequencies[i] = frequencyToSet;
		}
		
		float[] waveTimesPercents = new float[numberOfWaves];

		for (int i = 0; i < numberOfWaves; i++) {
			waveTimesPercents[i] = (waveTimes[i] / totalTime) * 100f;
		}

		SetWavesAtPercentages(waveTimesPercents);

		_totalTime = totalTime;
		_elapsedTime = 0f;
		_shouldShowProgress = true;
		_currentWave = 0;

		_isInWave = false;
	}
	
	public void SetWavesAtEqualDistances(int numberOfWaves)
	{
		float[] wavePercents = new float[numberOfWaves];
		// Example: four waves give 25, 50, 75 and 100.
		float increment = 100f / numberOfWaves;
		for (int i = 0; i < wavePercents.Length; i++)
		{
			wavePercents[i] = increment * (i + 1);
		}

		SetWavesAtPercentages(wavePercents);
	}

	public void SetWavesAtPercentages(float[] percentages)
	{
		// Earlier markers are destroyed so repeated setups do not stack markers.
		if(_waveMarkers != null)
		{
			foreach(GameObject item in _waveMarkers)
			{
				Destroy(item);
			}
			_waveMarkers = null;
		}

		Object waveMarkerObjectResource = Resources.Load("WaveMarker");

		_waveMarkers = new GameObject[percentages.Length];
		for (int i = 0; i < percentages.Length; i++)
		{
			GameObject item = Instantiate(waveMarkerObjectResource) as GameObject;
			item.transform.parent = transform;

			Vector3 position = new Vector3(0f, 0f, -0.2f);
			// Example: start -50, width 100, 25 percent and offset 2 give x = -27.
			position.x = _barStart + (_barWidth * percentages[i] / 100f) - _markerOffset;
			item.transform.localPosition = position;

			_waveMarkers[i] = item;
		}
	}

	void Update()
	{
		if (_shouldShowProgress && _currentWave < _waveFrequencies.Length) {
			if(_isInWave) {
				ElapseWaveTime();	
			}
			else {
				ElapseNonWaveTime();	
			}
		}
	}
	
	private void ElapseNonWaveTime() {
		_elapsedTime += Time.deltaTime;
		_amountOfProgressPercent = ((_elapsedTime / _totalTime) * 100f);

		if (_amountOfProgressPercent < 0f) {
			_amountOfProgressPercent = 0f;
		}

		if (_amountOfProgressPercent > 100f) {
			_amountOfProgressPercent = 100f;
		}
		
		// When the gap reaches zero the wave starts; any overshoot below zero is not carried into
		// the wave.
		_waveFrequencies[_currentWave] -= Time.deltaTime;
		
		if(_waveFrequencies[_currentWave] <= 0f){
			_isInWave = true;	
		}
		
		UpdateProgress();
	}
	
	private void ElapseWaveTime() {
		_waveDurations[_currentWave] -= Time.deltaTime;
		
		if(_waveDurations[_currentWave] <= 0f) {
			_isInWave = false;	
			// After the last wave, _currentWave equals the array length, and Update stops
			// advancing.
			_currentWave++;
		}
	}
	
	private void UpdateProgress()
	{
		Vector3 scale = _progressBar.transform.lossyScale;
		// Example: 50 percent with max 2 gives an x scale of 1.
		scale.x = _maxXScale * _amountOfProgressPercent / 100f;
		_progressBar.transform.localScale = scale;

		// The meter gets the remaining fraction: 25 percent progress sends 0.75.
		_alphaCutoffMeter.SetPercent(1f - (_amountOfProgressPercent / 100f));
	}
}
