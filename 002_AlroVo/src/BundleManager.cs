/*
 * Keeps the shop's list of bundle deals that can still be bought, along with each bundle's image
 * and item list. Start sets the singleton and starts a coroutine that polls the settings manager
 * every half second until bundles arrive. For each bundle it then starts an image download and
 * requests the bundle's items, which return through GetBundleItemsSuccess and are grouped by
 * bundle id. RefreshBundles filters the full list through CanBuyBundle into Bundles, so calling it
 * before item data has arrived gives an empty list. BundleImage and BundleItems return null for
 * bundles whose data has not loaded yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkyVuEngine.SkyVuNetwork.Client.Entities;

public class BundleManager : MonoBehaviour
{
	/// <summary>
	/// The filtered list exposed through Bundles. RefreshBundles rebuilds it in place, so any
	/// caller holding the list sees the new contents.
	/// </summary>
	private List<BundleEntity> _bundles = new List<BundleEntity>();
	/// <summary>
	/// Every bundle received from the settings manager; WaitStart replaces the whole list once
	/// GetBundles succeeds.
	/// </summary>
	private List<BundleEntity> _allBundles = new List<BundleEntity>();
	
	private Dictionary<int, Texture2D> _bundleImages = new Dictionary<int, Texture2D>();
	/// <summary>
	/// Items keyed by bundle id, added to as responses arrive. A bundle with no entry here is never
	/// buyable.
	/// </summary>
	private Dictionary<int, List<BundleItemEntity>> _bundleItemEntities = new Dictionary<int, List<BundleItemEntity>>();
	
	public static BundleManager Instance { get; private set; }
		
	public List<BundleEntity> Bundles
	{
		get { return _bundles; }
	}
	
	public Texture2D BundleImage(int id)
	{
		if (_bundleImages.ContainsKey(id))
			return _bundleImages[id];
		
		return null;
	}
	
	/// <summary>
	/// Keeps the order of _allBundles. It has to be called again after item data or ownership
	/// changes.
	/// </summary>
	public void RefreshBundles()
	{
		_bundles.Clear();
		foreach(BundleEntity bundle in _allBundles)
		{
			if (CanBuyBundle(bundle.BundleId))
				_bundles.Add(bundle);
		}
	}
	
	/// <summary>
	/// Returns true while the bundle still offers something: an unowned campaign tower, a regular
	/// tower that is buyable or owned and not fully upgraded, or a hero whose base form is owned
	/// and not fully upgraded. Items are matched to towers by GameItemId. The whole bundle becomes
	/// unbuyable if any regular tower is neither purchasable nor owned, or if any hero's required
	/// base form is not owned.
	/// </summary>
	public bool CanBuyBundle(int bundleId)
	{
		List<Tower> purchasedTowers = new List<Tower>();
		List<Tower> purchasedHeroes = new List<Tower>();
		List<Tower> dlcTowers = new List<Tower>();
		
		if(_bundleItemEntities.ContainsKey(bundleId))
		{
			List<Tower> towers = TowerInfo.Instance.GetTowers();
			List<Tower> heroTowers = TowerInfo.Instance.GetTowers(TowerType.Hero);
			List<Tower> campaignTowers = TowerInfo.Instance.GetTowers(TowerType.Campaign);
			foreach(BundleItemEntity item in _bundleItemEntities[bundleId])
			{
				foreach(Tower campaignTower in campaignTowers)
				{
					if(campaignTower.GameItemId == item.GameItemId && campaignTower.GameItemId != null && !DataManager.Instance.OwnsTower(campaignTower.TowerNameEnum))
					{
						dlcTowers.Add(campaignTower);
					}
				}
				
				foreach(Tower t in towers)
				{
					if(t.GameItemId == item.GameItemId && t.GameItemId != null)
					{
						if(!t.Purchasable && !DataManager.Instance.OwnsTower(t.TowerNameEnum))
							return false;
						purchasedTowers.Add(t);
					}
				}
				foreach(Tower heroTower in heroTowers)
				{
					if(heroTower.GameItemId == item.GameItemId && heroTower.GameItemId != null)
					{
						// Both Riggs entries require owning RiggsMiniGun, and both Graham entries
						// require owning GrahamAttack.
						if(heroTower.TowerNameEnum == TowerName.RiggsMiniGun)
						{							
							if(!DataManager.Instance.OwnsTower(TowerName.RiggsMiniGun))
								return false;
						}
						else if(heroTower.TowerNameEnum == TowerName.RiggsLaser)
						{							
							if(!DataManager.Instance.OwnsTower(TowerName.RiggsMiniGun))
								return false;
						}
						else if(heroTower.TowerNameEnum == TowerName.GrahamAttack)
						{							
							if(!DataManager.Instance.OwnsTower(TowerName.GrahamAttack))
								return false;
						}
						else if(heroTower.TowerNameEnum == TowerName.GrahamGenerator)
						{							
							if(!DataManager.Instance.OwnsTower(TowerName.GrahamAttack))
								return false;
						}
						purchasedHeroes.Add(heroTower);
					}
				}				
			}
			
			//check for maxed towers
			for(int i = purchasedTowers.Count - 1; i >= 0; i--)
			{
				// Walking backwards lets RemoveAt drop entries without shifting the ones still to
				// be visited.
				Tower tower = purchasedTowers[i];
				if(DataManager.Instance.SavedUpgradeData.ContainsKey(tower.TowerNameEnum))
				{
					List<int> upgradeNumbers = DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum];
					// A regular tower counts as maxed when slots 0 to 3 are at least 5 and slot 4
					// is at least 1. For example, [5,5,5,5,1] is removed and [5,5,4,5,1] stays.
					// The saved list must hold at least five values, or the indexing throws.
					if(upgradeNumbers[0] >= 5 && upgradeNumbers[1] >= 5 && upgradeNumbers[2] >= 5 && upgradeNumbers[3] >= 5 && upgradeNumbers[4] >= 1)
					{
						purchasedTowers.RemoveAt(i);
					}
				}
			}
			for(int i = purchasedHeroes.Count - 1; i >= 0; i--)
			{
				Tower tower = purchasedHeroes[i];
				if(DataManager.Instance.SavedUpgradeData.ContainsKey(tower.TowerNameEnum))
				{
					List<int> upgradeNumbers = DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum];
					// The hero test skips slot 3, so [5,5,5,0,1] already counts as maxed.
					if(upgradeNumbers[0] >= 5 && upgradeNumbers[1] >= 5 && upgradeNumbers[2] >= 5 && upgradeNumbers[4] >= 1)
					{
						purchasedHeroes.RemoveAt(i);
					}
				}
			}
		}
		else
			return false; // no info for that bundle, can't show it
		
		//can buy if there is at least 1 thing from the bundle that is purchasable
		if(purchasedTowers.Count + purchasedHeroes.Count + dlcTowers.Count > 0)
			return true;
		
		return false;
	}
	
	public List<BundleItemEntity> BundleItems(int bundleId)
	{
		if (_bundleItemEntities.ContainsKey(bundleId))			
			return _bundleItemEntities[bundleId];
		
		return null;
	}
	
	private void Start()
	{
		Instance = this;			
		StartCoroutine(WaitStart());
	}

	private void GetBundleItemsSuccess(string json)
	{
		// Ignores an empty response, whether it is a null reference or the literal text null.
		if (json == "null" || json == null) return ;
		List<BundleItemEntity> bundleItemList = SkyVuNetworkProxy.Instance.GetEntities<BundleItemEntity>(json);
		
		if (bundleItemList != null)
		{
			foreach(BundleItemEntity bundleItem in bundleItemList)
			{
				// Items can arrive across several responses and in any order; each one is appended
				// to its own bundle's list.
				if (!_bundleItemEntities.ContainsKey(bundleItem.BundleId))
				{
					_bundleItemEntities.Add(bundleItem.BundleId, new List<BundleItemEntity>());
				}

				_bundleItemEntities[bundleItem.BundleId].Add(bundleItem);
			}
		}		
	}
		
	private IEnumerator WaitStart()
	{
		List<BundleEntity> bundleList = new List<BundleEntity>();
		// GetBundles fills bundleList through ref and returns false until the data is ready, so
		// the loop retries every 0.5 seconds.
		while(!FortressGameManager.Instance.SettingsManager.GetBundles(ref bundleList))
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		if(bundleList != null)
		{
			_allBundles = bundleList;
			
			foreach(BundleEntity bundle in bundleList)
			{
				// Each bundle's image download and item request run side by side; neither waits
				// for the other.
				StartCoroutine(LoadBundleImage(bundle.BundleId, bundle.ImageUrl));
				FortressGameManager.Instance.SettingsManager.PopulateBundleItems(bundle.BundleId, GetBundleItemsSuccess);
			}
		}
	}
	
	private IEnumerator LoadBundleImage(int bundleId, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		
		if(www.error == null && www.texture != null)
		{
			// The first texture stored for a bundle id is kept, and later downloads for the same
			// id are dropped.
			if (!_bundleImages.ContainsKey(bundleId))
			{
				_bundleImages.Add(bundleId, www.texture);
			}
		}
		else
		{
			Debug.LogError("There was an error loading bundle deal image: " + url);
		}
	}
}
