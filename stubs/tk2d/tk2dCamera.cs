// Stand-in for 2D Toolkit's tk2dCamera: the 2D camera component.
using UnityEngine;

/// <summary>The 2D Toolkit camera, on a GameObject with a Camera.</summary>
public class tk2dCamera : MonoBehaviour
{
}
