/*
 * Drives a hero upgrade menu where the player buys a hero's two weapons and levels up four talents
 * of the current weapon's tower. Sprite buttons call ButtonUnpressed with a button name. It logs
 * the press and then, depending on whether the hero is for sale and the current weapon is owned,
 * buys a weapon or selects or buys a talent; it always ends with a local save. Selecting a talent
 * reads its saved level from DataManager.SavedUpgradeData (slots 0, 1, 2 and 4), caches the
 * next-level cost and moves a highlight; BuyTalent spends that cached cost, bumps the slot,
 * redraws through SetupLevels and reselects. Four dark overlays act as locks that SetupLevels
 * recomputes and both selection and purchase consult. Show flags the session, and OnDestroy sends
 * one summary event if it was flagged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SkyVu.Common.Api;

public class HeroUpgradeMenuController : MonoBehaviour
{
	/// <summary>
	/// HeroA and HeroB mean a weapon has focus, and BuyTalent ignores these. TalentA to TalentD
	/// mean a talent slot is selected.
	/// </summary>
	private enum CurrentSelection
	{
		HeroA,
		HeroB,
		TalentA,
		TalentB,
		TalentC,
		TalentD
	};
	
	[SerializeField]
	private Transform _highlightTransform;
	
	/// <summary>
	/// Cap for talents A to C. LevelText shows "MAX" at or above it.
	/// </summary>
	[SerializeField]
	private int _maxLevel = 5;
	/// <summary>
	/// Needs at least four entries. SelectTalentA uses entry 1 and SelectTalentB entry 0, so the
	/// entries are not in talent-letter order.
	/// </summary>
	[SerializeField]
	private List<Vector3> _highlightPostions;
	
	/// <summary>
	/// One overlay per talent, indexes 0 to 3 for A to D. An enabled overlay marks that talent as
	/// locked, and the select and buy methods test it, so it is more than decoration.
	/// </summary>
	[SerializeField]
	private List<Renderer> _darkRenderers;
	
	[SerializeField]
	private Vector3 _heroSpritePosition;
	
	[SerializeField]
	private HeroSpriteController _currentHeroController;
	
	[SerializeField]
	private GameObject _weaponRibbonA;
	
	[SerializeField]
	private GameObject _weaponRibbonB;	
	
	[SerializeField]
	private PreGameHeroMenuController _heroMenuController;
	
	[SerializeField]
	private GUIButton _buyButton;
	
	[SerializeField]
	private TextMesh _titleText;
	
	[SerializeField]
	private List<TextMesh> _talentTitleText;
	
	[SerializeField]
	private List<TextMesh> _descriptionText;
	
	[SerializeField]
	private TextMesh _priceText;
	
	[SerializeField]
	private List<TextMesh> _talentLevelTextMeshes;
	
    [SerializeField]
    private List<TextMesh> _talentLevelBgTextMeshes;
	
	/// <summary>
	/// Added to a stored level for display: with an offset of 1, a stored 0 shows as "L1".
	/// </summary>
	[SerializeField]
	private int _visualLevelOffset;
	
	[SerializeField]
	private tk2dAnimatedSprite _talentIconA;
	
	[SerializeField]
	private tk2dAnimatedSprite _talentIconB;
	
	[SerializeField]
	private tk2dAnimatedSprite _talentIconC;
	
	[SerializeField]
	private tk2dAnimatedSprite _talentIconD;
	
	[SerializeField]
	private tk2dSprite _currencySpritePremium;
	
	[SerializeField]
	private tk2dSprite _currencySpriteFreemium;
	
	[SerializeField]
	private List<WrappedTextMesh> _descriptionWrappedTextmesh;
	
	
	private CurrentSelection _currentSelection;
	
	/// <summary>
	/// Written by SetupLevels, BuyTalent, BuyWeapon, SelectWeaponForSaleB and SetupHeroForSale. The
	/// SelectTalent methods read it and do nothing while it is null.
	/// </summary>
	private Tower _currentTower;
	
	/// <summary>
	/// Session record shared by the whole menu. Any successful spend sets "made purchase", and Show
	/// sets "didEnable".
	/// </summary>
	private Dictionary<string,string> _flurryLog = new Dictionary<string, string>();
	
	/// <summary>
	/// Cached by SelectTalent and spent by BuyTalent, so a talent must be selected before it is
	/// bought, or the last selection's price is charged.
	/// </summary>
	private int _currentFreemiumCost;
	
	private int _currentPremiumCost;
	
	void Awake()
	{	
        // OnDestroy reads "didEnable" with the indexer, which throws on a missing key, so all
        // three keys are seeded here.
        _flurryLog.Add("made purchase", false.ToString());
        _flurryLog.Add("menu", "hero upgrade menu");
        _flurryLog.Add("didEnable", false.ToString());
    }
    
	void Start () 
	{
		// Preloads the clip that every purchase later plays through PlayCachedSound.
		AudioController.Instance.LoadSound("sfx_menu_buy");
	}
	
	void SetTextMeshes(List<TextMesh> textmeshes, string text)
	{
		foreach(TextMesh tm in textmeshes)
		{
			tm.text = text;
		}
	}
	
	void OnDestroy()
	{
		// The flag is stored as bool.ToString(), so this is a string compare against "True". It
		// only passes once Show has run. The key is removed so the event carries just the purchase
		// and menu entries.
		if(_flurryLog["didEnable"] == true.ToString())
		{
			_flurryLog.Remove ("didEnable");
			FlurryLoggingManager.Instance.LogEvent("Hero Upgrade Menu Accessed", _flurryLog, false);
		}
	}
	
	/// <summary>
	/// Premium wins over freemium. When both are zero the text stays empty and both currency icons
	/// stay hidden. For example, 1500 formats as "1,500", with separators from the current culture.
	/// </summary>
	void SetPriceText(int freemium, int premium)
	{
		_priceText.text = string.Empty;
		
		_currencySpritePremium.renderer.enabled = false;
		_currencySpriteFreemium.renderer.enabled = false;
		
		
		
		
		if(premium > 0)
		{
			_priceText.text = string.Format ("{0:#,###,###.##}", premium);
			_currencySpritePremium.renderer.enabled = true;
		} 
		else if(freemium > 0)
		{
			_priceText.text = string.Format ("{0:#,###,###.##}", freemium);
			_currencySpriteFreemium.renderer.enabled = true;
		} 
	}
	
	public void SetHero(HeroSpriteController heroSpriteController)
	{
		_currentHeroController = heroSpriteController;
		RefreshRibbons();
	}
	
	/// <summary>
	/// A weapon's ribbon is visible and clickable only while the player does not own that weapon.
	/// </summary>
	void RefreshRibbons()
	{
		if(DataManager.Instance.OwnsTower(_currentHeroController.WeaponNameA))
		{
			SetRibbon(_weaponRibbonA, false);
		}
		else
		{
			SetRibbon(_weaponRibbonA, true);
		}
		if(DataManager.Instance.OwnsTower(_currentHeroController.WeaponNameB))
		{
			SetRibbon(_weaponRibbonB, false);
		}
		else
		{
			SetRibbon(_weaponRibbonB, true);
		}
	}
	
	/// <summary>
	/// Each part is toggled only if it exists, so a ribbon without a collider or renderer is still
	/// handled.
	/// </summary>
	void SetRibbon(GameObject ribbon, bool val)
	{
		if(ribbon != null)
		{
			if(ribbon.collider != null)
			{
				ribbon.collider.enabled = val;
			}
			
			if(ribbon.renderer != null)
			{
				ribbon.renderer.enabled = val;
			}
		}
	}
	
	void EnableRibbon(GameObject ribbon)
	{
		if(ribbon != null)
		{
			if(ribbon.collider != null)
			{
				ribbon.collider.enabled = true;
			}
			
			if(ribbon.renderer != null)
			{
				ribbon.renderer.enabled = true;
			}
		}
	}
	
	//called from the sprite
	public void ButtonPressed(string buttonName)
	{
		
	}
	
	/// <summary>
	/// The saved level indexes the cost lists, so the price is for buying the next level. A list
	/// too short for the index gives cost 0. For example, at level 2 with FreemiumCosts
	/// [100,200,300] and two premium entries, the freemium cost is 300 and the premium cost is 0.
	/// </summary>
	void SelectTalent(TowerTalent talent, int level)
	{
        int freemiumCost = 0;
        int premiumCost = 0;
		
		if(talent.FreemiumCosts.Count > level)
		{
			freemiumCost = talent.FreemiumCosts[level];			
		}
		if(talent.PremiumCosts.Count > level)
		{
			premiumCost = talent.PremiumCosts[level];			
		}
		
		// Uses the same offset rule as LevelText, but never shows "MAX".
		SetTextMeshes(_talentTitleText,talent.Title.ToUpper() + " L" + (level + _visualLevelOffset));
		
		foreach(WrappedTextMesh wtm in _descriptionWrappedTextmesh)
		{
			wtm.Text = talent.Description.ToUpper();
		}
		
		SetPriceText(freemiumCost, premiumCost);
		
		// Cached even when the branch below then disables buying.
		_currentFreemiumCost = freemiumCost;
		_currentPremiumCost = premiumCost;
		
		// Fewer stat increases than the level means no next level exists. For example, 5 entries
		// at level 5 clears the price and disables the button.
		if(talent.StatIncreases.Count <= level)
		{
			SetPriceText(0,0);
			_buyButton.disable();
		}
		else
		{
			_buyButton.enable();
		}
	}
	
	/// <summary>
	/// Talent A is TalentTreeA[0] with saved slot 0.
	/// </summary>
	void SelectTalentA()
	{
		_highlightTransform.localPosition = _highlightPostions[1];
		_currentSelection = CurrentSelection.TalentA;
			if(_currentTower != null && _currentTower.TalentTreeA.Count > 0)
			{
				
				// Requires the tower to already have an entry in SavedUpgradeData, because this
				// indexer is not guarded the way SetupLevels guards it.
				SelectTalent(_currentTower.TalentTreeA[0], DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][0]);
				
				// Overlay 0 stays on while the current weapon is unowned (see SetupLevels), which
				// overrides the enable done in SelectTalent.
				if(_darkRenderers[0].enabled)
					_buyButton.disable();
				
			}
	}
	/// <summary>
	/// Talent B is TalentTreeA[1] with saved slot 1.
	/// </summary>
	void SelectTalentB()
	{
		_highlightTransform.localPosition = _highlightPostions[0];
		_currentSelection = CurrentSelection.TalentB;
			if(_currentTower != null && _currentTower.TalentTreeA.Count > 1)
			{
				SelectTalent(_currentTower.TalentTreeA[1], DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][1]);	
				
				if(_darkRenderers[1].enabled)
					_buyButton.disable();
			}
	}
	
	/// <summary>
	/// Talent C is TalentTreeB[0] with saved slot 2. It unlocks only once talents A and B both
	/// exceed its level.
	/// </summary>
	void SelectTalentC()
	{
		_highlightTransform.localPosition = _highlightPostions[2];
		_currentSelection = CurrentSelection.TalentC;
			if(_currentTower != null && _currentTower.TalentTreeB.Count > 0)
			{
				int talent1Level = DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][0];
				int talent2Level = DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][1];
				int talent3Level = DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][2];
				
				SelectTalent(_currentTower.TalentTreeB[0], talent3Level);
				
				if(_darkRenderers[2].enabled)
					_buyButton.disable();
				
				// For example, with A=2, B=1 and C=1, B is not above C, so the talent is gated.
				// SetupLevels then leaves overlay 2 on and the price is blanked. This changes only
				// the display, not the cached cost.
				if(talent1Level <= talent3Level || talent2Level <= talent3Level)
				{
					if(_darkRenderers[2].enabled)
						SetPriceText(0, 0);
				}
			}
	}
	
	/// <summary>
	/// Talent D is TalentTreeB[1] with saved slot 4, and slot 3 is not read. Overlay 3 goes off
	/// only when A, B and C are all at the cap.
	/// </summary>
	void SelectTalentD()
	{
		_highlightTransform.localPosition = _highlightPostions[3];
		_currentSelection = CurrentSelection.TalentD;
			if(_currentTower != null && _currentTower.TalentTreeB.Count > 1)
			{
				SelectTalent(_currentTower.TalentTreeB[1], DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum][4]);	
				if(_darkRenderers[3].enabled)
					_buyButton.disable();
				if(_darkRenderers[3].enabled)
					SetPriceText(0, 0);
			}
	}
	//called from sprite
	public void ButtonUnpressed(string buttonName)
	{
		
		// Every release is logged, whatever the button does afterwards.
		Dictionary<string, string> flurryParams = new Dictionary<string, string>();
		flurryParams.Add("menu name", "Hero Upgrade Menu");
		flurryParams.Add("button name", buttonName);
		FlurryLoggingManager.Instance.LogEvent("ButtonPress",flurryParams, false);
		
		// A for-sale hero accepts only the buy button, which buys weapon A. An owned weapon routes
		// talent buttons, talent purchase and the weapon B ribbon. An unowned current weapon's buy
		// button buys that weapon.
		if(_currentHeroController.IsForSale)
		{
			if(buttonName == "BuyButton")
			{
				BuyWeapon(_currentHeroController.WeaponNameA);
			}
		}
		else
		{
			if(_currentHeroController.OwnsCurrentWeapon)
			{
				switch(buttonName)
				{
					case "TalentA": 
						SelectTalentA();
					break;
					case "TalentB": 
						SelectTalentB();
					break;
					case "TalentC": 
						SelectTalentC();
					break;
					case "TalentD":  
						SelectTalentD();
					break;
					case "BuyButton": 
						BuyTalent();
					break;				
					case "saleRibbonB": 
						SelectWeaponForSaleB();
					break;
				}
			}
			else
			{
				if(buttonName == "BuyButton")
				{
					BuyWeapon(_currentHeroController.CurrentWeapon);
				}
			}
		}
		
		// Runs after every release, even when nothing changed. A failed spend returns only from
		// the inner method, so this still runs.
		DataManager.Instance.SaveDataLocally();
		
	
	}
	
	
	
	/// <summary>
	/// Re-reads the tower from the current weapon instead of trusting _currentTower. A failed Spend
	/// returns before logging, redraw or cloud save. Past the cap or while locked, the spend and
	/// increment are skipped, but the rest of the case still runs.
	/// </summary>
	void BuyTalent()
	{
		Tower tower = TowerInfo.Instance.GetTower(_currentHeroController.CurrentWeapon);
		_currentTower = tower;
		if(_currentSelection != CurrentSelection.HeroA && _currentSelection != CurrentSelection.HeroB && tower != null)
		{
			// The list is the same object stored in DataManager, so the increments below write
			// straight into saved data. The level locals are snapshots taken first, so the logged
			// "level" is the pre-purchase value: buying level 3 logs 2.
			List<int> saveList = DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum];

			int talent1Level = saveList[0];
			int talent2Level = saveList[1];
			int talent3Level = saveList[2];
			int talent4Level = saveList[4];
		
			switch(_currentSelection)
			{
				case CurrentSelection.TalentA:
					TowerTalent talent = tower.TalentTreeA[0];	
					
					if(talent1Level < _maxLevel)
					{
						 if(!PlayerController.Instance.Spend(_currentFreemiumCost, _currentPremiumCost, true))
						 	return;
						
						_flurryLog["made purchase"] = true.ToString();
					
						DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum][0] = saveList[0] + 1;
					}
					Dictionary<string,string> flurryParams = new Dictionary<string, string>();
					flurryParams.Add("name", talent.Title.ToString());
					flurryParams.Add("level", talent1Level.ToString());
					flurryParams.Add("freemium price", _currentFreemiumCost.ToString());
					flurryParams.Add("premium price", _currentPremiumCost.ToString());
					
					FlurryLoggingManager.Instance.LogEvent("Bought Hero Upgrade", flurryParams, false);
					
					// SetupLevels runs first so the overlays reflect the new level before the
					// reselect tests them and caches the next cost.
					SetupLevels (tower);
					SelectTalentA();
					AudioController.Instance.PlayCachedSound("sfx_menu_buy",0.1f);
					GameAchievementManager.Instance.AwardAchievement("F27", 0f);
					LoginManager.Instance.SaveUserCustomData();
				break;
				case CurrentSelection.TalentB:
					TowerTalent talent4 = tower.TalentTreeA[1];	
					
					if(talent2Level < _maxLevel)
					{
						if(!PlayerController.Instance.Spend(_currentFreemiumCost, _currentPremiumCost, true))
						 	return;
						
						_flurryLog["made purchase"] = true.ToString();
						
						DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum][1] = saveList[1] + 1;
					}
					Dictionary<string,string> flurryParams4 = new Dictionary<string, string>();
					flurryParams4.Add("name", talent4.Title.ToString());
					flurryParams4.Add("level", talent2Level.ToString());
					flurryParams4.Add("freemium price", _currentFreemiumCost.ToString());
					flurryParams4.Add("premium price", _currentPremiumCost.ToString());
					
					FlurryLoggingManager.Instance.LogEvent("Bought Hero Upgrade", flurryParams4, false);
					
					SetupLevels (tower);
					SelectTalentB();
					AudioController.Instance.PlayCachedSound("sfx_menu_buy",0.1f);
					GameAchievementManager.Instance.AwardAchievement("F27", 0f);
					LoginManager.Instance.SaveUserCustomData();
				break;
				case CurrentSelection.TalentC:
					TowerTalent talent2 = tower.TalentTreeB[0];	
					
					// Also requires overlay 2 to be off, which SetupLevels allows only while A and
					// B both exceed C's level.
					if(talent3Level < _maxLevel && !_darkRenderers[2].enabled)
					{
						if(!PlayerController.Instance.Spend(_currentFreemiumCost, _currentPremiumCost, true))
						 	return;
						
						_flurryLog["made purchase"] = true.ToString();
						
						DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum][2] = saveList[2] + 1;
					}
					Dictionary<string,string> flurryParams2 = new Dictionary<string, string>();
					flurryParams2.Add("name", talent2.Title);
					flurryParams2.Add("level", talent3Level.ToString());
					flurryParams2.Add("freemium price", _currentFreemiumCost.ToString());
					flurryParams2.Add("premium price", _currentPremiumCost.ToString());
					
					FlurryLoggingManager.Instance.LogEvent("Bought Hero Upgrade", flurryParams2, false);
					
					SetupLevels (tower);
					SelectTalentC();
					AudioController.Instance.PlayCachedSound("sfx_menu_buy",0.1f);
					LoginManager.Instance.SaveUserCustomData();
				break;
				case CurrentSelection.TalentD:
					TowerTalent talent3 = tower.TalentTreeB[1];	
					
					// Talent D can be bought once: only from a stored 0, and only after overlay 3
					// has been cleared.
					if(talent4Level == 0 && !_darkRenderers[3].enabled)
					{
						if(!PlayerController.Instance.Spend(_currentFreemiumCost, _currentPremiumCost, true))
						 	return;
						
						_flurryLog["made purchase"] = true.ToString();
						
						DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum][4] = saveList[4] + 1;
					}
					Dictionary<string,string> flurryParams3 = new Dictionary<string, string>();
					flurryParams3.Add("name", talent3.Title);
					flurryParams3.Add("freemium price", _currentFreemiumCost.ToString());
					flurryParams3.Add("premium price", _currentPremiumCost.ToString());
					
					FlurryLoggingManager.Instance.LogEvent("Bought Hero Upgrade", flurryParams3, false);
					
					SetupLevels (tower);
					SelectTalentD();
					AudioController.Instance.PlayCachedSound("sfx_menu_buy",0.1f);
					GameAchievementManager.Instance.AwardAchievement("F26", 0f);
					LoginManager.Instance.SaveUserCustomData();
					break;
			}
		}	

	}
	
	/// <summary>
	/// Switches the hero to weapon B and shows that tower's title, description, icons and price
	/// with buying enabled. All talents are darkened and the highlight parked, since they apply to
	/// a weapon that may not be owned.
	/// </summary>
	void SelectWeaponForSaleB()
	{
		_currentSelection = CurrentSelection.HeroB;
		_currentHeroController.CurrentWeapon = _currentHeroController.WeaponNameB;
		_heroMenuController.HighlightHeroWeapon(_currentHeroController.WeaponB.GetComponent<GUIButton>());
		Tower tower = TowerInfo.Instance.GetTower(_currentHeroController.CurrentWeapon);
		_currentTower = tower;
		if(tower != null)
		{
			SetTextMeshes(_talentTitleText, tower.TowerTitle.ToUpper());
			_titleText.text = tower.TowerTitle.ToUpper();
			
			foreach(WrappedTextMesh wtm in _descriptionWrappedTextmesh)
			{
				wtm.Text = tower.TowerDescription.ToUpper();
			}
			SetupTalentIcons(tower);
			SetPriceText(tower.TowerFreemiumPrice, tower.TowerPremiumPrice);
			_buyButton.enable();
		}
		foreach(Renderer r in _darkRenderers)
		{
			r.enabled = true;
		}
		// Parks the highlight far from every slot position, which the menu uses to show that no
		// talent is selected.
		_highlightTransform.localPosition = new Vector3(-1000, -1000, -1000);
	}
	
	/// <summary>
	/// Does nothing but refresh ribbons when the tower is unknown or already owned. A failed Spend
	/// returns before even that refresh.
	/// </summary>
	void BuyWeapon(TowerName weaponName)
	{
		Tower tower = TowerInfo.Instance.GetTower(weaponName);
		_currentTower = tower;
		if(tower != null)
		{	
			if(!DataManager.Instance.OwnsTower(weaponName))
			{
				if(!PlayerController.Instance.Spend(tower.TowerFreemiumPrice, tower.TowerPremiumPrice, true))
				 	return;
				
				_flurryLog["made purchase"] = true.ToString();
				
				DataManager.Instance.AddTower(weaponName);		
				
				Dictionary<string,string> flurryParams = new Dictionary<string, string>();
				flurryParams.Add("weapon name", weaponName.ToString());
				flurryParams.Add("freemium price", tower.TowerFreemiumPrice.ToString());
				flurryParams.Add("premium price", tower.TowerPremiumPrice.ToString());
				
				FlurryLoggingManager.Instance.LogEvent("Bought Hero Weapon", flurryParams, false);
				// Buying weapon A also unhides the hero and clears its for-sale state. Buying
				// weapon B only enables that weapon and redraws levels.
				if(weaponName == _currentHeroController.WeaponNameA)
				{
					_currentHeroController.MakeHeroFound();
					_currentHeroController.EnableWeaponA();
					_currentHeroController.IsForSale = false;
					_currentHeroController.CurrentWeapon = _currentHeroController.WeaponNameA;
					_heroMenuController.SelectHero(_currentHeroController.WeaponNameA.ToString());
					_heroMenuController.HighlightHeroWeapon(_currentHeroController.WeaponA.GetComponent<GUIButton>());
					_currentSelection = CurrentSelection.HeroA;
					// An extra achievement for this one hero name only.
					if(_currentHeroController.HeroName == "Tillman")
						GameAchievementManager.Instance.AwardAchievement("F24", 0f);
				}
				else if(weaponName == _currentHeroController.WeaponNameB)
				{
					GameAchievementManager.Instance.AwardAchievement("F25", 0f);
					_currentHeroController.EnableWeaponB();
					_currentHeroController.CurrentWeapon = _currentHeroController.WeaponNameB;
					_heroMenuController.SelectHero(_currentHeroController.WeaponNameB.ToString());
					_heroMenuController.HighlightHeroWeapon(_currentHeroController.WeaponB.GetComponent<GUIButton>());
					_currentSelection = CurrentSelection.HeroB;
					RefreshRibbons();
					SetupLevels(weaponName);
				}
				
				AudioController.Instance.PlayCachedSound("sfx_menu_buy",0.1f);
				// Disabled because the weapon just bought now has nothing left to sell until a
				// talent is selected.
				_buyButton.disable();
			}
		}
		RefreshRibbons();
	}
	//called from the GUIManager
	public void WeaponChanged()
	{
		if(_currentHeroController != null)
		{
			if(_currentHeroController.CurrentWeapon == _currentHeroController.WeaponNameA)
			{
				_currentSelection = CurrentSelection.HeroA;
			}
			else if(_currentHeroController.CurrentWeapon == _currentHeroController.WeaponNameB)
			{
				_currentSelection = CurrentSelection.HeroB;
			}
			Tower tower = TowerInfo.Instance.GetTower(_currentHeroController.CurrentWeapon);
			if(tower == null)
				return;
			_titleText.text = tower.TowerTitle.ToUpper();
			SetTextMeshes(_talentTitleText, tower.TowerTitle.ToUpper());
			
			foreach(WrappedTextMesh wtm in _descriptionWrappedTextmesh)
			{
				wtm.Text = tower.TowerDescription.ToUpper();
			}
						
			// An owned weapon has nothing to sell until a talent is picked. An unowned one shows
			// its purchase price.
			if(_currentHeroController.OwnsCurrentWeapon)
			{
				SetPriceText(0, 0);
				_buyButton.disable();
			}
			else
			{
				SetPriceText(tower.TowerFreemiumPrice, tower.TowerPremiumPrice);
				_buyButton.enable();
			}
			
			SetupLevels(tower);
			SetupTalentIcons(tower);
			RefreshRibbons();
			_highlightTransform.localPosition = new Vector3(-1000, -1000, -1000);
		}
	}
	
	/// <summary>
	/// An icon is replayed only when its talent exists and names a non-empty clip. Otherwise it
	/// keeps whatever clip it last played.
	/// </summary>
	void SetupTalentIcons(Tower tower)
	{
		if(tower.TalentTreeA.Count > 0 && tower.TalentTreeA[0].TalentIcon.Length > 0)
			_talentIconA.Play(tower.TalentTreeA[0].TalentIcon);
		if(tower.TalentTreeA.Count > 1 && tower.TalentTreeA[1].TalentIcon.Length > 0)
			_talentIconB.Play(tower.TalentTreeA[1].TalentIcon);
		
		if(tower.TalentTreeB.Count > 0 && tower.TalentTreeB[0].TalentIcon.Length > 0)
			_talentIconC.Play(tower.TalentTreeB[0].TalentIcon);
		if(tower.TalentTreeB.Count > 1 && tower.TalentTreeB[1].TalentIcon.Length > 0)
			_talentIconD.Play(tower.TalentTreeB[1].TalentIcon);
	}
	
	void SetupLevels(TowerName towerName)
	{
		Tower tower = TowerInfo.Instance.GetTower(towerName);
		SetupLevels(tower);
	}
	
	/// <summary>
	/// With max 5 and offset 1: 0 gives "L1", 4 gives "L5", and 5 or more gives "MAX".
	/// </summary>
	string LevelText(int level)
	{		
		if(level >= _maxLevel)
		{
			return "MAX";
		}
		
		return "L" + (level + _visualLevelOffset);

	}
	
	/// <summary>
	/// Stores the tower even when it is null, then returns. All four overlays are switched on first
	/// and then cleared by rule, so a lock never survives from a previously shown weapon. Only
	/// talents A to C get level text here.
	/// </summary>
	void SetupLevels(Tower tower)
	{
		
		_currentTower = tower;
		if(tower == null)
			return;
		
		_titleText.text = tower.TowerTitle.ToUpper();
		
		foreach(Renderer r in _darkRenderers)
		{
			r.enabled = true;
		}
		
		if(DataManager.Instance.SavedUpgradeData.ContainsKey(tower.TowerNameEnum))
		{	
			List<int> saveList = DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum];

			int talent1Level = saveList[0];
			int talent2Level = saveList[1];
			int talent3Level = saveList[2];
		
			
			_talentLevelTextMeshes[0].text = LevelText(talent1Level);
            _talentLevelBgTextMeshes[0].text = LevelText(talent1Level);
			_talentLevelTextMeshes[1].text = LevelText(talent2Level);
            _talentLevelBgTextMeshes[1].text = LevelText(talent2Level);
			_talentLevelTextMeshes[2].text = LevelText(talent3Level);
            _talentLevelBgTextMeshes[2].text = LevelText(talent3Level);
			
			// && binds tighter than ||. C unlocks when A and B both strictly exceed C, or when C
			// is at the cap. For example, A=3, B=3, C=2 unlocks it, but A=3, B=2, C=2 does not.
			if(talent1Level > talent3Level && talent2Level > talent3Level
				 || talent3Level >= _maxLevel)
			{
				_darkRenderers[2].enabled = false;
			}
			// D unlocks only when all three other talents are at the cap.
			if(talent1Level >= _maxLevel && talent2Level >= _maxLevel && talent3Level >= _maxLevel)
			{
				_darkRenderers[3].enabled = false;
			}
		}
		
		// A and B unlock whenever the current weapon is owned, even without a saved entry.
		// Otherwise the highlight is parked as well.
		if(_currentHeroController.OwnsCurrentWeapon)
		{
			_darkRenderers[0].enabled = false;
			_darkRenderers[1].enabled = false;
		}else
		{
			_highlightTransform.localPosition = new Vector3(-1000, -1000, -1000);
		}
	}
	
	/// <summary>
	/// Darkens every talent and parks the highlight for a hero not yet bought. The price and buy
	/// button are left for WeaponChanged or the purchase path.
	/// </summary>
	void SetupHeroForSale()
	{
		_highlightTransform.localPosition = new Vector3(-1000, -1000, -1000);
		Tower tower = TowerInfo.Instance.GetTower(_currentHeroController.CurrentWeapon);
		_currentTower = tower;
		if(tower != null)
		{
			_titleText.text = tower.TowerTitle.ToUpper();
		}
		
		foreach(Renderer r in _darkRenderers)
		{
			r.enabled = true;
		}
	}
	//called from the GUIManager
	public void Show()
	{
		// Marks the session so OnDestroy will send the summary event.
		_flurryLog["didEnable"] = true.ToString();

		if(_currentHeroController != null)
		{
			_currentHeroController.transform.localPosition = _heroSpritePosition;
			
			
			// Falls back to weapon A when no weapon is current, because RefreshRibbons and later
			// lookups need a real weapon.
			if(_currentHeroController.CurrentWeapon == TowerName.NONE)
			{
				_currentHeroController.CurrentWeapon = _currentHeroController.WeaponNameA;
			}
			
			RefreshRibbons();
			
			if(_currentHeroController.IsForSale)
			{
				SetupHeroForSale();
			}
			
		}
	}
}
