/*
 * Publishes the scene's serialized camera and its tk2dCamera into static slots chosen by
 * _cameraType, so other code can read them without a scene reference.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public enum CameraType
	{
		Main,
		Viewport
	}

	[SerializeField] CameraType _cameraType;

	[SerializeField] Camera _camera;
	[SerializeField] tk2dCamera _cameraComponent;

	public static Camera MainCamera { get; private set; }
	public static tk2dCamera MainCamera2DToolKit { get; private set; }

	public static Camera ViewportCamera { get; private set; }
	public static tk2dCamera ViewportCamera2DTookKit { get; private set; }

	void Awake ()
	{
		// Runs once per component in Awake, and a later instance of the same type overwrites the
		// static pair.
		switch(_cameraType)
		{
		case CameraType.Main:
			MainCamera = _camera;
			MainCamera2DToolKit = _cameraComponent;
			break;
		case CameraType.Viewport:
			ViewportCamera = _camera;
			ViewportCamera2DTookKit = _cameraComponent;
			break;
		}
	}
}
