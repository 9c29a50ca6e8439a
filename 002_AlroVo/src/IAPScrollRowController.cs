/*
 * Supplies each scroll row's height to the menu layout.
 */
using UnityEngine;

public class IAPScrollRowController : MonoBehaviour
{
	[SerializeField]
	private float _height;
	public float Height { get; private set; }


	/// <summary>
	/// Subclasses must call this from their own Awake, or Height stays 0.
	/// </summary>
	protected virtual void Awake()
	{
		Height = _height;
	}
}
