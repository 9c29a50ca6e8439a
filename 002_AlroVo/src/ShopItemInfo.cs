/*
 * Shop entry view. Assigning a GameItem fills the name and cost labels, and marking the entry
 * purchased replaces the cost text.
 */
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using SkyVu.Common;
using SkyVuEngine.SkyVuNetwork.Client.Managers.Items;
using SkyVuEngine.Core;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager.Logic;

public class ShopItemInfo : MonoBehaviour {

	[SerializeField] private TextMesh _nameText;
	[SerializeField] private tk2dSprite _itemSprite;
	[SerializeField] private TextMesh _costText;

	private GameItem _gameItem;
	private bool _hasBeenPurchased;

	public string Name {
		get { return _gameItem.Title; }
	}

	public string Description {
		get { return _gameItem.Description; }
	}

	public int Cost {
		get {
			// The price is GasCost reduced by SalesPercent as a fraction, truncated toward zero:
			// 250 at 0.15 gives 212. A missing percent means full price.
			decimal salesPercent = _gameItem.SalesPercent ?? 0m;
			return (int)((decimal)_gameItem.GasCost * (1m - salesPercent));
		}
	}

	public bool IsOnSale {
		get {
			decimal? salesPercent = _gameItem.SalesPercent;
			return salesPercent.HasValue && salesPercent.Value > 0m;
		}
	}

	public GameItem gameItem {
		get { return _gameItem; }
		// Cost reads the new item, so the item must be non-null before the labels update.
		set {
			_gameItem = value;
			_costText.text = Cost.ToString();
			_nameText.text = _gameItem.Title;
		}
	}

	public bool HasBeenPurchased {
		get { return _hasBeenPurchased; }
		set {
			_hasBeenPurchased = value;
			// Setting this to false leaves the label as it was.
			if(_hasBeenPurchased) {
				_costText.text = "PWND!";
			}
		}
	}
}
