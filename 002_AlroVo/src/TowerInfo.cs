using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// The catalogue of towers, hero weapons, fortresses and campaign unlocks, read from the "Towers"
/// data file (each entry holds a Tower's serialized fields, as the inspector would), tuned by the
/// service's game items where DataManager holds one for the tower's label id, and by the player's
/// saved talents.
/// </summary>
public class TowerInfo : MonoBehaviour
{
	private static TowerInfo _instance;

	[SerializeField] private string _towerDataFile = "Towers";

	private List<Tower> _towers;
	private bool _isPopulatingItems;

	/// <summary>
	/// Made on first use, and kept across scenes.
	/// </summary>
	public static TowerInfo Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject towerInfo = new GameObject("TowerInfo");
				DontDestroyOnLoad(towerInfo);
				_instance = towerInfo.AddComponent<TowerInfo>();
			}
			return _instance;
		}
	}

	private List<Tower> Towers
	{
		get
		{
			if (_towers == null)
			{
				_towers = LoadTowers(_towerDataFile);
			}
			return _towers;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Reads the Tower entries of a data file; their private serialized fields are set by name, over
	/// the classes' own defaults (a list the data gives replaces the default one).
	/// </summary>
	private static List<Tower> LoadTowers(string fileName)
	{
		TextAsset asset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("No tower data " + fileName);
			return new List<Tower>();
		}
		JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new SerializedFieldsResolver { IgnoreSerializableAttribute = false },
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};
		return JsonConvert.DeserializeObject<List<Tower>>(asset.text, settings);
	}

	/// <summary>
	/// Makes each object as Unity's serializer does before it sets the fields: through the class's
	/// constructor (with default arguments), so the field initializers run, and a string still null is "".
	/// </summary>
	private sealed class SerializedFieldsResolver : DefaultContractResolver
	{
		protected override JsonObjectContract CreateObjectContract(Type objectType)
		{
			JsonObjectContract contract = base.CreateObjectContract(objectType);
			ConstructorInfo constructor = objectType.GetConstructors()[0];
			contract.DefaultCreator = () =>
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				object[] arguments = new object[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					arguments[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
				}
				object created = constructor.Invoke(arguments);
				foreach (FieldInfo field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.FieldType == typeof(string) && field.GetValue(created) == null)
					{
						field.SetValue(created, string.Empty);
					}
				}
				return created;
			};
			return contract;
		}
	}

	public bool GetTower(string towerName, out Tower tower)
	{
		foreach (Tower t in Towers)
		{
			if (t.TowerNameString == towerName)
			{
				tower = t;
				return true;
			}
		}
		tower = null;
		return false;
	}

	public Tower GetTower(TowerName towerName)
	{
		foreach (Tower t in Towers)
		{
			if (t.TowerNameEnum == towerName)
			{
				return t;
			}
		}
		return null;
	}

	public Tower GetTower(int labelId)
	{
		foreach (Tower t in Towers)
		{
			if (t.LabelId == labelId)
			{
				return t;
			}
		}
		return null;
	}

	public List<Tower> GetTowers()
	{
		return new List<Tower>(Towers);
	}

	public List<Tower> GetTowers(TowerType type)
	{
		return Towers.FindAll(t => t.Type == type);
	}

	/// <summary>
	/// The towers the upgrade menu browses: those built on the board (no heroes, fortresses or
	/// campaign unlocks).
	/// </summary>
	public List<Tower> GetUpgradeMenuTowers()
	{
		return Towers.FindAll(t => t.Type == TowerType.Generator || t.Type == TowerType.Offense || t.Type == TowerType.Defense || t.Type == TowerType.Demo);
	}

	/// <summary>
	/// Tunes the towers from the game items DataManager holds (saved from the last fetch), then
	/// fetches the service's game items into DataManager and tunes the towers again from them once
	/// they arrive.
	/// </summary>
	public void GetUserItems()
	{
		PopulateItems();
		_isPopulatingItems = true;
		FortressGameManager.Instance.SettingsManager.GetGameItems((items) =>
		{
			if (_isPopulatingItems)
			{
				_isPopulatingItems = false;
				DataManager.Instance.GameItemDictionary = items;
				PopulateItems();
			}
		});
	}

	/// <summary>
	/// Tunes each tower from the game item for its label id, where DataManager holds one, then
	/// applies the player's talents.
	/// </summary>
	private void PopulateItems()
	{
		Dictionary<int, SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager.GameItem> items = DataManager.Instance.GameItemDictionary;
		foreach (Tower tower in Towers)
		{
			if (items != null && items.ContainsKey(tower.LabelId))
			{
				tower.PopulateWithGameItem(items[tower.LabelId]);
			}
		}
		PopulateTalents();
	}

	/// <summary>
	/// Drops the items fetch under way for the user who is logging out.
	/// </summary>
	public void StopItemActivity()
	{
		_isPopulatingItems = false;
	}

	/// <summary>
	/// Applies the saved talent levels (build cooldown, joule cost, premium talent) to each tower.
	/// </summary>
	public void PopulateTalents()
	{
		Dictionary<TowerName, List<int>> saved = DataManager.Instance.SavedUpgradeData;
		if (saved == null)
		{
			return;
		}
		foreach (Tower tower in Towers)
		{
			if (saved.ContainsKey(tower.TowerNameEnum))
			{
				tower.PopulateTalents(saved[tower.TowerNameEnum]);
			}
		}
	}
}
