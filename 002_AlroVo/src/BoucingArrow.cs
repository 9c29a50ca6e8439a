/*
 * Moves the object back and forth on y, or on x when IsHorizontal is set, between its start
 * position and start plus _maxDeltaY, at _speed units per second. Elapsed time comes from the UTC
 * wall clock instead of Time.deltaTime, so movement does not follow Time.timeScale. _movingUp and
 * the sign of _speed flip together at each bound. Start can also spawn a text prefab under the
 * text position object; IsHorizontal must be set before Start for the text to take this object's
 * rotation.
 */
using UnityEngine;
using System;

public class BoucingArrow : MonoBehaviour
{
	public bool _startLeft = false;
	private bool _isHorizontal = false;
	
	public bool DontShowText{get;set;}
	
    [SerializeField]
	private GameObject _textObject;
	
	[SerializeField]
	private GameObject _textPostionObject;
	
	public float _speed = 1f;
	public int _maxDeltaY = 50;
	public bool _movingUp = true;
	private float _previousTime;
	private float _deltaTime;
	private Vector3 _startPosition;
	[SerializeField]
	private string _text = "Tap!";
	
	// Use this for initialization
	void Start ()
	{
		_previousTime = this.getTimeInSeconds();
		_startPosition = this.transform.position;
		
		if(!_movingUp)
			_speed *= -1;
		
		if(_startLeft){
			// The x shift happens after _startPosition is recorded, so the bounds stay relative to
			// the original position.
			transform.position += new Vector3(_maxDeltaY, 0, 0);
		}
		
		if(!DontShowText && _textObject != null)
		{
			GameObject textObj = Instantiate(_textObject) as GameObject;
			textObj.transform.parent = _textPostionObject.transform;
			if(_isHorizontal){
				textObj.transform.eulerAngles = transform.eulerAngles;
			}
			textObj.transform.localPosition = new Vector3(0,0,0);
			foreach(TextMesh t in textObj.GetComponentsInChildren<TextMesh>())
			{
				t.text = _text;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		this.getDeltaTime();
		if(_isHorizontal)
		{
			transform.position = new Vector3(_speed * _deltaTime + transform.position.x, transform.position.y, transform.position.z);
			if(_movingUp)
			{
				if(transform.position.x >= _startPosition.x + _maxDeltaY)
				{
					_speed *= -1;
					_movingUp = false;
				}
			}
			else
			{
				if(transform.position.x <= _startPosition.x)
				{
					_speed *= -1;
					_movingUp = true;
				}
			}
		}
		else
		{
			transform.position = new Vector3(transform.position.x, _speed * _deltaTime + transform.position.y, transform.position.z);
			if(_movingUp)
			{
				if(transform.position.y >= _startPosition.y + _maxDeltaY)
				{
					_speed *= -1;
					_movingUp = false;
				}
			}
			else
			{
				if(transform.position.y <= _startPosition.y)
				{
					_speed *= -1;
					_movingUp = true;
				}
			}
		}
	}
	
	private void getDeltaTime ()
	{
		float now = this.getTimeInSeconds();
		_deltaTime = now - _previousTime;
		if(_deltaTime < 0f)
			_deltaTime += 86400f;
		_previousTime = now;
	}
	
	private float getTimeInSeconds ()
	{
		// Seconds since UTC midnight; UtcNow is read separately for each part.
		return DateTime.UtcNow.Hour*3600 + DateTime.UtcNow.Minute*60 + DateTime.UtcNow.Second + DateTime.UtcNow.Millisecond/1000.0f;
	}
	
	public bool IsHorizontal {
		get {
			return _isHorizontal;
		}
		set {
			_isHorizontal = value;
		}
	}
}
