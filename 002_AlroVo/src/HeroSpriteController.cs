/*
 * Controls one hero card with two weapon buttons. It mirrors each button's enabled state in a
 * flag, switches the card between a missing look and a found look, and hides the for-sale ribbon
 * when IsForSale is cleared. The state of the weapon B ribbon follows both the missing marker and
 * the enabled state of weapon B.
 */
using UnityEngine;

using SkyVuEngine.Core.Enums;

public class HeroSpriteController : MonoBehaviour {
	
	[SerializeField] private string _heroName;
	
	public TowerName WeaponNameA;
	public TowerName WeaponNameB;
	
	/// <summary>
	/// Ownership of this tower is looked up through DataManager by OwnsCurrentWeapon.
	/// </summary>
	public TowerName CurrentWeapon;
	
	[SerializeField] private GameObject _weaponA;
	[SerializeField] private GameObject _weaponB;
	[SerializeField] private tk2dSprite _heroSprite;
	[SerializeField] private string _foundSpriteName;
	[SerializeField] private Renderer _missingRenderer;
	[SerializeField] private bool _isForSale;
	[SerializeField] private GameObject _forSaleRibbon;
	
	[SerializeField] private Renderer _weaponRibbonB;
	
	public bool IsMissing { get; private set; }
	public bool IsForSale { 
		get { return _isForSale; }
		// Only clearing the flag changes the ribbon; setting it to true does not turn the ribbon's
		// collider or renderer back on.
		set {
			_isForSale = value;
			if(!_isForSale && _forSaleRibbon != null) {
				if(_forSaleRibbon.collider != null) {
					_forSaleRibbon.collider.enabled = false;	
					
				}
				if(_forSaleRibbon.renderer != null) {
					_forSaleRibbon.renderer.enabled = false;
				}
			}
		}
	}
	
	public bool OwnsCurrentWeapon { get { return DataManager.Instance.OwnsTower(CurrentWeapon); } }

	private bool _aIsEnabled = false;
	private bool _bIsEnabled = false;
	

	public bool WeaponEnabledA {
		get { return _aIsEnabled; }
	}

	public bool WeaponEnabledB {
		get { return _bIsEnabled; }
	}

	public GameObject WeaponA { get { return _weaponA; } }

	public GameObject WeaponB { get { return _weaponB; } }

	void Start(){
		// Copies the initial enabled state of each button; both weapon objects need a GUIButton
		// component.
		_aIsEnabled = _weaponA.GetComponent<GUIButton>().enabled;
		_bIsEnabled = _weaponB.GetComponent<GUIButton>().enabled;
	}
	
	public string HeroName { 
		get { return _heroName; }
	}
	
	public void MakeHeroMissing() {
		IsMissing = true;
			
		// A for-sale hero keeps its normal look, but IsMissing is still set to true.
		if(!_isForSale) {
			Vector3 position1 = _weaponA.transform.localPosition;
			// Weapons go to z -20 here; MakeHeroFound puts them back at 0.1.
			position1.z = -20f;
			_weaponA.transform.localPosition = position1;
			Vector3 position2 = _weaponB.transform.localPosition;
			position2.z = -20f;
			_weaponB.transform.localPosition = position2;
			
			_heroSprite.color = new Color(0.35f, 0.35f, 0.35f);
			if(_missingRenderer != null) {			
				_missingRenderer.enabled = true;

				// The weapon B ribbon is hidden only when a missing marker exists.
				if(_weaponRibbonB != null) _weaponRibbonB.enabled = false;
			}
		}
	}
	
	public void MakeHeroFound() {
		IsMissing = false; 
		
		Vector3 position1 = _weaponA.transform.localPosition;
		position1.z = 0.1f;
		_weaponA.transform.localPosition = position1;
		Vector3 position2 = _weaponB.transform.localPosition;
		position2.z = 0.1f;
		_weaponB.transform.localPosition = position2;
		
		_heroSprite.color = new Color(1f, 1f, 1f);
		if(_missingRenderer != null) {
			_missingRenderer.enabled = false;
		}
		
		// Shows the weapon B ribbon whatever the enabled state of weapon B is.
		if(_weaponRibbonB != null) _weaponRibbonB.enabled = true;
	}
	
	public void HideWeaponA() {
		_weaponA.GetComponent<GUIButton>().Hide();
	}

	public void HideWeaponB() {
		_weaponB.GetComponent<GUIButton>().Hide();
	}
	
	public void EnableWeaponA() {
		_weaponA.GetComponent<GUIButton>().enable();
		_aIsEnabled = true;
	}

	public void DisableWeaponA() {
		_weaponA.GetComponent<GUIButton>().disable();
		_aIsEnabled = false;
	}
	
	public void EnableWeaponB() {
		_weaponB.GetComponent<GUIButton>().enable();
		_bIsEnabled = true;

		// The ribbon is hidden whenever weapon B becomes enabled.
		if(_weaponRibbonB != null) _weaponRibbonB.enabled = false;
	}

	public void DisableWeaponB() {
		_weaponB.GetComponent<GUIButton>().disable();
		_bIsEnabled = false;

		// The ribbon comes back only when the missing marker exists and is hidden, that is, when
		// the hero is found.
		if(_weaponRibbonB != null && _missingRenderer != null && !_missingRenderer.enabled) _weaponRibbonB.enabled = true;
	}
}
