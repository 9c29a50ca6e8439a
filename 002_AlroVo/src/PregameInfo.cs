/*
 * Component whose only content is a settable tower name string.
 */
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class PregameInfo : MonoBehaviour
{
	public string TowerName { get; set; }
}
