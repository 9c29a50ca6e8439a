/*
 * Per-prefab spawn statistics. Threat, income and spawn weight can be replaced by values
 * downloaded for the item whose id is _labelId.
 */
using System.Collections.Generic;
using SkyVu.Common;
using ItemsManager = SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using UnityEngine;

public class SpawnData : MonoBehaviour
{
	public enum EnemySize
	{
		Small = 1,
		Medium = 2,
		Big = 3
	}

	[SerializeField] private string _spawnName;
	[SerializeField] private EnemySize _size = EnemySize.Small;
	[SerializeField] private int _threat = 2;
	[SerializeField] private float _spawnWeight = 1;
	[SerializeField] private int _cost = 20;
	[SerializeField] private int _incomeEarned = 10;
	[SerializeField] private int _labelId = -1;

	/// <summary>
	/// Shared by every instance and keyed by label id. Each array holds threat, income earned and
	/// spawn weight, in that order, so prefabs with the same id read the same values.
	/// </summary>
	private static Dictionary<int, float[]> _updatedData = new Dictionary<int, float[]>();

	public string SpawnName
	{
		get { return _spawnName; }
	}

	public EnemySize Size
	{
		get { return _size; }
	}

	public int Threat
	{
		get
		{
			if(_updatedData.ContainsKey(_labelId))
			{
				return (int)_updatedData[_labelId][0];
			}
			return _threat;
		}
	}

	public float SpawnWeight
	{
		get
		{
			if(_updatedData.ContainsKey(_labelId))
			{
				return _updatedData[_labelId][2];
			}
			return _spawnWeight;
		}
	}

	public int Cost
	{
		get { return _cost; }
	}

	public int IncomeEarned
	{
		get
		{
			if(_updatedData.ContainsKey(_labelId))
			{
				return (int)_updatedData[_labelId][1];
			}
			return _incomeEarned;
		}
	}
	
	public void CheckUpdatedValues()
	{
		// Loads the values only once per label id, and only if the data manager has that item. The
		// cost is stored on this instance but not in the shared cache.
		if(!_updatedData.ContainsKey(_labelId) && DataManager.Instance.GameItemDictionary.ContainsKey(_labelId))
		{
			ItemsManager.GameItem item = DataManager.Instance.GameItemDictionary[_labelId];
			_cost = item.JouleCost;
			float[] myData = new float[]{ _threat, _incomeEarned, _spawnWeight };
			foreach(ItemsManager.GameItem.GameItemAttribute attribute in item.Attributes)
			{
				// Attributes whose value does not parse are skipped, leaving the serialized
				// defaults in the cache.
				float? value = Parsers.ParseFloat(attribute.Value);
				
				if(value != null)
				{
					switch(attribute.GameItemAttributeType)
					{
					// Attribute type 306 sets threat, 305 sets income earned and 302 sets spawn
					// weight; other types are ignored.
					case 306: _threat = (int)value; myData[0] = (int)value; break;
					case 305: _incomeEarned = (int)value; myData[1] = (int)value; break;
					case 302: _spawnWeight = (float)value; myData[2] = (float)value; break;
					}
				}
			}
			_updatedData.Add(_labelId, myData);
		}
	}
}
