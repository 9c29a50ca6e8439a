/*
 * Holds one tower's Inspector-set data and overlays it with server game-item data and the player's
 * talent choices. PopulateWithGameItem copies the title, prices and id and applies the sale
 * percent to the prices. It then passes each attribute to PopulateTowerAttribute, which sets a
 * base stat and parses per-level upgrade values or talent prices into the TowerTalent objects of
 * the two trees. PopulateTalents turns the player's chosen levels into the cost and cooldown
 * modifiers that Cost and BuildCooldown add to their base values. Calling PopulateWithGameItem
 * first means those modifiers read the server's per-level values instead of the serialized
 * defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SkyVu.Common;
using ItemsManager = SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;

[Serializable]
public class Tower
{
	[SerializeField]
	private string _towerDescription = "tower description";
	[SerializeField]
	private string _name;
	[SerializeField]
	private string _boxPrefabName; // the prefab name we use in the menu scene to imitate the tower
	
	[SerializeField]
	private string _towerTitle;
	[SerializeField]
	private TowerName _towerName;
	
	[SerializeField]
	private int _towerPremiumPrice;
	[SerializeField]
	private int _towerFreemiumPrice = 2500;
	
	[SerializeField]
	private bool _purchasable = true;
	[SerializeField]
	private bool _startOnCooldown = false; // wether tower can be built initially
	[SerializeField]
	private int _buildCooldown = 8; // time until stock is generated and tower can be built again
	[SerializeField]
	private int _cost; // cost in joules
	[SerializeField]
	private TowerType _towerType; // type of tower
	[SerializeField]
	private int _labelId;
	[SerializeField]
	private bool _satellite;
	
	[SerializeField]
	private List<TowerTalent> _talentTreeA = null;
	[SerializeField]
	private List<TowerTalent> _talentTreeB = null;
	
	[SerializeField]
	private int _premiumTalentCost=0;
	
	// premium talent icon
	[SerializeField]
	private string _premiumTalentIcon;
	[SerializeField]
	private string _premiumTalentDescription;
	
	/// <summary>
	/// Sale percent taken from the game item. Both 0 and 100 leave every price unchanged; any other
	/// value cuts each price by that percent.
	/// </summary>
	private float _sale;
	
	/// <summary>
	/// Added to the base values by Cost and BuildCooldown. Each assignment replaces the previous
	/// value instead of adding to it.
	/// </summary>
	private int _costModifier;
	private int _buildCooldownModifier;
	
	/// <summary>
	/// Sets only the name, cooldown, cost, type and label, so every other field keeps its declared
	/// default. Both talent trees stay null, and PopulateWithGameItem iterates them, so they must
	/// be assigned before it runs.
	/// </summary>
	public Tower(TowerName towerName, bool startOnCooldown, int cooldown, int cost, TowerType type, int labelId)
	{
		_towerName = towerName;
		_startOnCooldown = startOnCooldown;
		_buildCooldown = cooldown;
		_cost = cost;
		_towerType = type;
		_labelId = labelId;
	}
	
	/// <summary>
	/// Each of these stays null until PopulateWithGameItem meets the matching attribute code. The
	/// five special values come from codes 1095 through 1099.
	/// </summary>
	public float? BaseHP { get; set; }
	public float? BaseFireRate { get; set; }
	public float? BaseDamage { get; set; }
	public float? BaseRange { get; set; }
	public float? BaseMoveSpeed { get; set; }
	public float? BaseSlowEnemyPercent { get; set; }
	public float? BaseTowerSpecial { get; set; }
	public float? BaseTowerSpecial2 { get; set; }
	public float? BaseTowerSpecial3 { get; set; }
	public float? BaseTowerSpecial4 { get; set; }
	public float? BaseTowerSpecial5 { get; set; }
	
	public string TowerDescription
	{
		get { return _towerDescription; }	
	}
	
	public string PremoumTalentIcon
	{
		get{ return _premiumTalentIcon;}
	}
	
	public string TowerTitle
	{
		get { return _towerTitle; }	
	}
	public bool Purchasable
	{
		get { return _purchasable; }
	}
	
	public int TowerPremiumPrice
	{
		get { return _towerPremiumPrice; }
	}
	
	public int TowerFreemiumPrice
	{
		get { return _towerFreemiumPrice; }
	}
	
	public List<TowerTalent> TalentTreeA
	{
		get { return _talentTreeA; }
	}

	public string BoxPrefabName
	{
		get { return _boxPrefabName; }
	}
	
	public List<TowerTalent> TalentTreeB
	{
		get { return _talentTreeB; }
	}
	
	public bool PremiumTalent {
		get {
			return _premiumTalent;
		}
	}
	
	public string PremiumTalentDescription {
		get {
			return _premiumTalentDescription;
		}
	}

	public int PremiumTalentCost {
		get {
			return _premiumTalentCost;
		}
	}
	
	public string TowerNameString
	{
		get { return _towerName.ToString(); }
	}
	
	public TowerName TowerNameEnum
	{
		get { return _towerName; }
	}
	
	public bool StartOnCooldown
	{
		get { return _startOnCooldown; }	
	}
	
	public int BuildCooldown
	{
		// Example: a base of 8 with a BuildCooldown talent value of -2 gives 6.
		get { return _buildCooldown + _buildCooldownModifier; }
	}
	
	public int Cost
	{
		// This is 0 for a TemporaryGenerator whose fifth talent entry is set, because the modifier
		// is then minus the base cost as it stood at that call.
		get { return _cost + _costModifier; }
	}
	
	public TowerType Type
	{
		get { return _towerType; }
	}
	
	public int LabelId
	{
		get { return _labelId; }	
	}
	
	/// <summary>
	/// Null until PopulateWithGameItem copies the server id.
	/// </summary>
	int? _gameItemId = null;
	public int? GameItemId
	{
		get { return _gameItemId; }	
	}
	
	bool _premiumTalent = false;
	/// <summary>
	/// level is a zero-based index into StatIncreases; an index past the end of the list leaves the
	/// modifiers as they were. Only BuildCooldown and JouleCost talents affect this class, and the
	/// cast truncates, so 2.7 becomes 2.
	/// </summary>
	private void PopulateTalent(TowerTalent talent, int level)
	{
		if(talent.StatIncreases.Count > level)
		{
			switch(talent.Talent)
			{
			case TowerTalentName.BuildCooldown:
				_buildCooldownModifier = (int)talent.StatIncreases[level];
				break;
			case TowerTalentName.JouleCost:
				_costModifier = (int)talent.StatIncreases[level];
				break;
			}
		}
	}
	
	/// <summary>
	/// Each recognised code stores the numeric value as a base stat, or as _cost or _buildCooldown.
	/// It also picks the talent whose StatIncreases receive the attribute's semicolon-separated
	/// string. Codes 7 and 8 set no base stat and only choose a talent. Codes 200 to 203 feed
	/// talent prices instead and return before the upgrade step; code 200 also sets the premium
	/// talent cost when its value parses. A chosen talent that is absent from both trees is
	/// skipped.
	/// </summary>
	private void PopulateTowerAttribute(ItemsManager.GameItem.GameItemAttribute attribute, Dictionary<TowerTalentName, TowerTalent> talents)
	{
		TowerTalentName talentName = TowerTalentName.TowerSpecial5;
		switch(attribute.GameItemAttributeType)
		{
			case 105: // hp
				BaseHP = (float)attribute.Value.Value;
				talentName = TowerTalentName.Health;
				break;
			case 1: // damage
				BaseDamage = (float)attribute.Value.Value;
				talentName = TowerTalentName.Damage;
				break;
			case 6: // fire rate
				BaseFireRate = (float)attribute.Value.Value;
				talentName = TowerTalentName.FireRate;
				break;
			case 8: // reload time
				talentName = TowerTalentName.ReloadSpeed;
				break;
			case 7: // ammo count
				talentName = TowerTalentName.Ammo;
				break;
			case 1000: // build cost
				_cost = (int)attribute.Value.Value;
				talentName = TowerTalentName.JouleCost;
				break;
			case 1001: // build cooldown
				_buildCooldown = (int)attribute.Value.Value;
				talentName = TowerTalentName.BuildCooldown;
				break;
			case 11: // range
				BaseRange = (float)attribute.Value.Value;
				talentName = TowerTalentName.Range;
				break;
			case 100: // base move speed
				BaseMoveSpeed = (float)attribute.Value.Value;
				talentName = TowerTalentName.MoveSpeed;
				break;
			case 300: // slow enemy percent
				BaseSlowEnemyPercent = (float)attribute.Value.Value;
				talentName = TowerTalentName.SlowEnemyPercent;
				break;
			case 1095: // tower special 1
				BaseTowerSpecial = (float)attribute.Value.Value;
				talentName = TowerTalentName.TowerSpecial1;
				break;
			case 1096: // tower special 2
				BaseTowerSpecial2 = (float)attribute.Value.Value;
				talentName = TowerTalentName.TowerSpecial2;
				break;
			case 1097: // tower special 3
				BaseTowerSpecial3 = (float)attribute.Value.Value;
				talentName = TowerTalentName.TowerSpecial3;
				break;
			case 1098: // tower special 4
				BaseTowerSpecial4 = (float)attribute.Value.Value;
				talentName = TowerTalentName.TowerSpecial4;
				break;
			case 1099: // tower special 5
				BaseTowerSpecial5 = (float)attribute.Value.Value;
				talentName = TowerTalentName.TowerSpecial5;
				break;
			case 200: // premium talent cost
				int? cost = Parsers.ParseInt(attribute.Value);
				if(cost!= null)
				_premiumTalentCost = (int)cost;
				
				ParseTalentPriceString(attribute.StringValue, attribute.GameItemAttributeType);
				return;
			case 201:
			case 202:
			case 203:
				ParseTalentPriceString(attribute.StringValue, attribute.GameItemAttributeType);
				return;

		}
		
		if(talents.ContainsKey(talentName))
			ParseUpgradeString(talents[talentName], attribute.StringValue);
	}
	
	/// <summary>
	/// Codes 200 and 201 price the first two talents of tree A, 202 and 203 the first two of tree
	/// B. A missing talent or a null price string makes this a no-op.
	/// </summary>
	private void ParseTalentPriceString(string priceString, int type)
	{
		TowerTalent talent = null;
		switch(type)
		{
		case 200:
			if(_talentTreeA.Count > 0)
				talent = _talentTreeA[0];
			break;
		case 201:
			if(_talentTreeA.Count > 1)
				talent = _talentTreeA[1];
			break;
		case 202:
			if(_talentTreeB.Count > 0)
				talent = _talentTreeB[0];
			break;
		case 203:
			if(_talentTreeB.Count > 1)
				talent = _talentTreeB[1];
			break;
		}
		
		if(talent == null || priceString == null)
			return;
		
		
	    List<int> costsList =	talent.FreemiumCosts;
		List<int> premCostsList = talent.PremiumCosts;
		
		// Each semicolon-separated entry is one level, written as freemium,premium. Entry i
		// overwrites list slot i, or is appended when the list is shorter. Example:
		// "1200,0;1800,1" gives level 0 a price of 1200 free and 0 premium, and level 1 a price of
		// 1800 and 1.
		string[] freePrem = priceString.Split(';');
		for(int i = 0; i < freePrem.Length; i++)
		{
			string[] costs = freePrem[i].Split(',');

			int? cost;

			if(costs.Length > 0)
			{
			cost = Parsers.ParseInt(costs[0]);
				if(cost!=null)
				{
					// With a 25 percent sale, 999 loses (int)249.75 = 249 and becomes 750. The
					// reduction is truncated, so the discounted price rounds up.
					if(_sale != 0 && _sale != 100)
					{
						float? costRed = cost*(_sale/100);
						cost -= (int)costRed;
					}
					
					if(costsList.Count > i)
						costsList[i] = (int)cost;
					else 
						costsList.Add((int)cost);
				}
			}
			if(costs.Length > 1)
			{
				int? premCost = Parsers.ParseInt(costs[1]);
				if(premCost!= null)
				{
					if(_sale != 0 && _sale != 100)
					{
						float? costRed = premCost*(_sale/100);
						premCost -= (int)costRed;
					}
					
					
					if(premCostsList.Count > i)
						premCostsList[i] = (int)premCost;
					else 
						premCostsList.Add((int)premCost);
				}
			}
		}
		
		talent.FreemiumCosts = costsList;
		talent.PremiumCosts = premCostsList;
	}
	
	/// <summary>
	/// Uses the same per-level layout as the price string, but with one float per entry. A null or
	/// empty string changes nothing, and an entry that fails to parse keeps that level's old value.
	/// </summary>
	private void ParseUpgradeString(TowerTalent talent, string stringValue)
	{
		if(stringValue != null && stringValue.Length > 0)
		{
			string[] results = stringValue.Split(';');
			
			for( int i = 0; i < results.Length; i++)
			{
			float? result = Parsers.ParseFloat(results[i]);
			
				if(result != null)
				{
					List<float> values = talent.StatIncreases;
				
					if(talent.StatIncreases.Count > i)
						talent.StatIncreases[i] = (float)result;
					else 
						talent.StatIncreases.Add((float)result);
					
					talent.StatIncreases = values;
				}
			}
		}
	}
	
	public void PopulateWithGameItem(ItemsManager.GameItem gameItem)
	{
		// A sale string that fails to parse keeps the previous _sale. The sale is set before the
		// attributes are read, so talent prices parsed below are discounted as well.
		float? sale = Parsers.ParseFloat(gameItem.SalesPercent);
		if(sale != null)
			_sale = (float)sale;
		
		_towerTitle = gameItem.Title;
		_towerDescription = gameItem.Description;
		_towerFreemiumPrice = gameItem.JouleCost;
		_towerPremiumPrice = gameItem.GasCost;
		_gameItemId = gameItem.GameItemId;
		
		// Example: a sale of 20 with a joule cost of 2500 gives 2500 - 500 = 2000.
		if(_sale != 0 && _sale != 100)
		{
			float towerPremCostRed = (float)_towerPremiumPrice*(_sale/100);
			float towerFreeCostRed = (float)_towerFreemiumPrice*(_sale/100);
			_towerPremiumPrice -= (int)towerPremCostRed;
			_towerFreemiumPrice -= (int)towerFreeCostRed;
		}

		// Dictionary.Add throws on a duplicate key, so each talent name may appear only once
		// across both trees.
		Dictionary<TowerTalentName, TowerTalent> talents = new Dictionary<TowerTalentName, TowerTalent>();
		foreach(TowerTalent talent in _talentTreeA)
		{
			talents.Add(talent.Talent, talent);
		}
		foreach(TowerTalent talent in _talentTreeB)
		{
			talents.Add(talent.Talent, talent);
		}
		
		// When two attributes carry the same code, the later one overwrites the values the earlier
		// one set.
		foreach(ItemsManager.GameItem.GameItemAttribute attribute in gameItem.Attributes)
		{
			PopulateTowerAttribute(attribute, talents);
		}
	}
	/// <summary>
	/// Entries 0 to 3 hold the stored levels for the first two talents of tree A and then of tree
	/// B; entry 4 flags the premium talent. A value of 0 or less means unlearned and is skipped,
	/// and entries past index 4 are ignored. Example: [3,0,1,0,1] applies StatIncreases[2] of tree
	/// A's first talent and StatIncreases[0] of tree B's first, then sets the premium flag.
	/// </summary>
	public void PopulateTalents(List<int> _talentValues)
	{
		for(int i = 0; i < _talentValues.Count; i++)
		{
			int talent = _talentValues[i] - 1;
			if(talent >= 0)
			{
				switch(i)
				{
				case 0:
					if(_talentTreeA.Count > 0)
					PopulateTalent(_talentTreeA[0], talent);
					break;
				case 1:
					if(_talentTreeA.Count > 1)
					PopulateTalent(_talentTreeA[1], talent);
					break;
				case 2:
					if(_talentTreeB.Count > 0)
					PopulateTalent(_talentTreeB[0], talent);
					break;
				case 3:
					if(_talentTreeB.Count > 1)
					PopulateTalent(_talentTreeB[1], talent);
					break;
				case 4:
					_premiumTalent = true;
					//set cost to -price of tower so that it is permanently free
					if(_towerName == TowerName.TemporaryGenerator)
					_costModifier = -_cost;
					break;
				}
			}
		}
	}
}
