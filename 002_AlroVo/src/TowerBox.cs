using UnityEngine;

/// <summary>
/// The box that shows a tower on its HUD button and in the menus: its icon, the border that glows
/// when the tower can be built again, and the bar of its joule cost.
/// </summary>
public class TowerBox : MonoBehaviour
{
	[SerializeField] private tk2dSprite _icon;
	[SerializeField] private tk2dAnimatedSprite _border;
	[SerializeField] private string _borderGlowClip = "Glow";
	[SerializeField] private GameObject _jouleBar;

	/// <summary>
	/// Tints the icon (grey while the tower cannot be afforded or built).
	/// </summary>
	public void SetIconColor(Color color)
	{
		if (_icon != null)
		{
			_icon.color = color;
		}
	}

	/// <summary>
	/// Flashes the border: the tower's build cooldown is over.
	/// </summary>
	public void PlayBorderGlow()
	{
		if (_border != null)
		{
			_border.Play(_borderGlowClip);
		}
	}

	public void HideJouleBar()
	{
		if (_jouleBar != null)
		{
			_jouleBar.SetActive(false);
		}
	}
}
