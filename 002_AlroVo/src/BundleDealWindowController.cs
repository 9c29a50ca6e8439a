/*
 * Shows one bundle offer from BundleManager and applies it when bought. Start reads the bundle at
 * index BundleId, fills in its title, description, image and price, and matches its items by
 * GameItemId to towers, heroes and campaigns. BuyBundle charges the stored price, upgrades and
 * grants the matched entries, awards achievements and saves. HideRoutine then asks the parent menu
 * to show its recommended page and destroys the window, while _isHiding blocks a second purchase
 * during that delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BundleDealWindowController : IButtonListener
{
    #region Members
	
	[SerializeField]
    private TextMesh _bundleTitle;
	
    [SerializeField]
    private TextMesh _priceText;
	
	[SerializeField]
	private Renderer _freemiumSpriteRenderer;
	
	[SerializeField]
	private Renderer _premiumSpriteRenderer;
	
	[SerializeField]
	private MeshRenderer _bundleImageMeshRenderer;
	
	[SerializeField]
	private Transform _towerBoxSpawnTransform;
	
	[SerializeField]
	private WrappedTextMesh _descriptionWrapper;
	
	private List<Tower> _offeredTowers;
	private List<Tower> _offeredHeroes;
	private List<Tower> _offeredCampaigns;
    private PreGameMenuController _parentMenu = null;

	/// <summary>
	/// Set once a purchase succeeds; BuyBundle returns at once while it is true.
	/// </summary>
	private bool _isHiding = false;
	
	/// <summary>
	/// At most one of these two prices is ever non-zero; SetPriceText decides which.
	/// </summary>
	private int _premiumPrice = 0;
	private int _freemiumPrice = 0;
	
	
    #endregion
	
    #region Properties
    /// <summary>
    /// Used as a list index into BundleManager.Instance.Bundles, not looked up by bundle id.
    /// </summary>
    public int BundleId { get; set; }
	
	public PreGameMenuController ParentPregameMenu {
		set {
			_parentMenu = value;
		}
	}
    #endregion
	
	
    #region Instance Methods
	void Start() {
		var bundles = BundleManager.Instance.Bundles;

        List<Tower> offeredTowers = new List<Tower>();
        List<Tower> offeredHeroes = new List<Tower>();
        List<Tower> offeredCampaigns = new List<Tower>();
		// With no bundles, all three lists stay empty, so a purchase has nothing to grant.
		if(bundles != null && bundles.Count > 0) {
			
			var bundle = bundles[BundleId];
			var image = BundleManager.Instance.BundleImage(bundle.BundleId);
			
			_bundleTitle.text = bundle.Title;
            _descriptionWrapper.Text = bundle.Description;
					
            // Joules go in as the freemium price and Gas as the premium price.
            SetPriceText(bundle.Joules, bundle.Gas);
			
            if (image != null)
            {
                _bundleImageMeshRenderer.material.mainTexture = image;
            }
			
			// get bundle meta data
			var bundleItems = BundleManager.Instance.BundleItems(bundle.BundleId);
			var towers = TowerInfo.Instance.GetTowers();
            var heroes = TowerInfo.Instance.GetTowers(TowerType.Hero);
            var campaigns = TowerInfo.Instance.GetTowers(TowerType.Campaign);

            if (bundleItems != null)
            {
                // assign offered towers
                foreach (var bundleItem in bundleItems)
                {
                    foreach (var t in towers)
                    {
                        if (t.GameItemId == bundleItem.GameItemId)
                        {
                            offeredTowers.Add(t);
                        }
                    }
                }
                // assign offered heroes
                foreach (var bundleItem in bundleItems)
                {
                    foreach (var t in heroes)
                    {
                        if (t.GameItemId == bundleItem.GameItemId)
                        {
                            offeredHeroes.Add(t);
                        }
                    }
                }
                // assign offered campaigns
                foreach (var bundleItem in bundleItems)
                {
                    foreach (var t in campaigns)
                    {
                        if (t.GameItemId == bundleItem.GameItemId)
                        {
                            offeredCampaigns.Add(t);
                        }
                    }
                }
            }
		}

        _offeredTowers = offeredTowers;
        _offeredHeroes = offeredHeroes;
        _offeredCampaigns = offeredCampaigns;
	}
	
	void BuyBundle() {
		
		if(_isHiding) {
			return;
		}
		
        

        // Nothing is granted or saved unless Spend reports success.
        if (!PlayerController.Instance.Spend(_freemiumPrice, _premiumPrice, true)) {
            return; // can't spend
        }
		
		
		GameAchievementManager.Instance.AwardAchievement("F39",0,true);  // achievement that a bundle was bought in the session 

		//towers
		foreach (var t in _offeredTowers) {
			
			// Towers without saved upgrade data are skipped entirely; for the others, slots 0 to 3
			// are set to 5 and slot 4 to 1.
			if(DataManager.Instance.SavedUpgradeData.ContainsKey(t.TowerNameEnum)) {
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][0] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][1] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][2] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][3] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][4] = 1;
			
				// Only purchasable towers join the owned set; the rest receive only the upgrades.
				if(t.Purchasable == true) {
					DataManager.Instance.AddTower(t.TowerNameEnum);
				}
			
				GameAchievementManager.Instance.AwardAchievement("F18",0,true);
			}

		}
		//heroes
		foreach (var t in _offeredHeroes) {
			
			// Heroes get slots 0, 1 and 2 set to 5 and slot 4 set to 1, slot 3 is left as it was,
			// and every matched hero is added.
			if(DataManager.Instance.SavedUpgradeData.ContainsKey(t.TowerNameEnum)) {
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][0] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][1] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][2] = 5;
				DataManager.Instance.SavedUpgradeData[t.TowerNameEnum][4] = 1;
				DataManager.Instance.AddTower(t.TowerNameEnum);
	
			
				GameAchievementManager.Instance.AwardAchievement("F26",0,true);
				GameAchievementManager.Instance.AwardAchievement("F27",0,true);

			
				switch(t.TowerNameEnum){
				case TowerName.OliverKatana:
				case TowerName.GrahamGenerator:
				case TowerName.RiggsLaser:
				case TowerName.TillmanPhatman:
					if(DataManager.Instance.OwnsTower(t.TowerNameEnum) == false) {
						GameAchievementManager.Instance.AwardAchievement("F25",0,true);

					}
				break;
				case TowerName.TillmanMortar:
					GameAchievementManager.Instance.AwardAchievement("F24",0,true);
					break;
				}
			}
			
	}
		//campaigns
		foreach (var t in _offeredCampaigns) {
				
				// Campaigns are added without any upgrade-data check.
				DataManager.Instance.AddTower(t.TowerNameEnum);
		}
		
		
		// save!
		LoginManager.Instance.SaveUserCustomData();
        // Data is saved both through LoginManager and locally before the window hides.
        DataManager.Instance.SaveDataLocally();

        // Set before the coroutine starts, so a second press during the 0.1 second wait does
        // nothing.
        _isHiding = true;

        StartCoroutine(HideRoutine());
    }
	
	IEnumerator HideRoutine() 
	{
		
		// The parent page is shown before the delay, while this window still exists.
		if(_parentMenu != null) {
            _parentMenu.ShowRecommendedPage();
		}
		
		
		yield return new WaitForSeconds(0.1f);
		
		GameObject.Destroy(gameObject);
	}
	
	void SetPriceText(int freemium, int premium)
	{
        // Both icons start hidden and the text empty, so when both prices are zero nothing is
        // shown.
        _priceText.text = string.Empty;
		_freemiumSpriteRenderer.enabled = false;
		_premiumSpriteRenderer.enabled = false;
		// Premium wins when both prices are positive. For example, a premium of 1500 shows as
		// "1,500" with the premium icon, and only _premiumPrice is set.
		if (premium > 0)
		{
			_priceText.text = string.Format("{0:#,###,###.##}", premium);
			_premiumSpriteRenderer.enabled = true;
			_premiumPrice = premium;
		}
		else if (freemium > 0)
		{
			_priceText.text = string.Format("{0:#,###,###.##}", freemium);
			_freemiumSpriteRenderer.enabled = true;
			_freemiumPrice = freemium;
		}
    }
    #endregion
	
    #region GUI Callback Methods
    public override void ButtonUnpressed(GUIButton button)
    {
	
        switch (button.name)
		{
			case "BundleBuyButton":
				BuyBundle();
				break;

			case "BundleExitButton":
				// Closing destroys the window at once, with no charge.
				GameObject.Destroy(gameObject);
				break;
		}
    }
    #endregion
}
