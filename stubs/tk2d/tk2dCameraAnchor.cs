// Stand-in for 2D Toolkit's tk2dCameraAnchor: a point of a tk2dCamera's view that children are placed under.
using UnityEngine;

/// <summary>An anchor under a tk2dCamera.</summary>
public class tk2dCameraAnchor : MonoBehaviour
{
}
