/*
 * Bobs the object up and down in local space at _speed units per second, reversing whenever local
 * y reaches _upperBound or _lowerBound.
 */
using UnityEngine;

public class HighlightArrow : MonoBehaviour 
{
    [SerializeField]
    private float _upperBound, _lowerBound, _speed;

    private bool _up;

    void Update()
    {
        if (transform.localPosition.y >= _upperBound)
		{
			_up = false;
		}
		if (transform.localPosition.y <= _lowerBound)
		{
			_up = true;
		}
		if (_up)
		{
			transform.localPosition += new Vector3(0, _speed*Time.deltaTime, 0);
		}
		else
		{
			transform.localPosition -= new Vector3(0, _speed*Time.deltaTime, 0);
		}  
    }
}
