/*
 * Drives a hero's alpha cutoff meter: off cooldown it shows the spent share of ammo in the default
 * color. On entering cooldown it switches once to the reload color and fills over the hero's
 * cooldown time.
 */
using UnityEngine;

public class HeroRechargeController : MonoBehaviour 
{
	#region Serialized fields
	
	[SerializeField] private Color _reloadColor;
	[SerializeField] private AlphaCutoffMeter _alphaCutoffMeter;
	
	#endregion
	
	#region Non-serialized Fields
	
	private Color _defaultColor = new Color( 1f, 1f, 1f, 1f );
	private bool _isReloading;
	private HeroBase _hero;
	
	#endregion
	
	#region Class properties
	
	/// <summary>
	/// Must be set before the first Update, which reads it every frame.
	/// </summary>
	public HeroBase Hero
	{
		get { return _hero; }
		set { _hero = value; }
	}
	
	#endregion
	
	#region Monobehavior methods
	
	void Update() 
	{
		if( !_hero.IsOnCoolDown )
		{
			if( _isReloading )
			{
				_isReloading = false;
				_alphaCutoffMeter.SetColor( _defaultColor );
			}
			
			// E.g. 3 of 4 rounds left gives 0.25.
			var percent = 1f - ( float )_hero.CurrentAmmo / ( float )_hero.DefaultAmmo;
			_alphaCutoffMeter.SetPercent( percent );
		}
		else if( !_isReloading )
		{
			_isReloading = true;
			_alphaCutoffMeter.SetColor( _reloadColor );
			_alphaCutoffMeter.FillOverDuration( 1f, 0f, _hero.CoolDownTime );
		}
	}
	
	#endregion
}
