using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using ItemsManager = SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;

/// <summary>
/// The catalogue of enemies, read from the "Enemies" data file; a cost the service sends for an
/// enemy's label id replaces the file's.
/// </summary>
public class EnemyInfo : MonoBehaviour
{
	private static EnemyInfo _instance;

	[SerializeField] private string _enemyDataFile = "Enemies";

	private List<Enemy> _enemies;

	/// <summary>
	/// Made on first use, and kept across scenes.
	/// </summary>
	public static EnemyInfo Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject enemyInfo = new GameObject("EnemyInfo");
				DontDestroyOnLoad(enemyInfo);
				_instance = enemyInfo.AddComponent<EnemyInfo>();
			}
			return _instance;
		}
	}

	private List<Enemy> Enemies
	{
		get
		{
			if (_enemies == null)
			{
				TextAsset asset = Resources.Load(_enemyDataFile, typeof(TextAsset)) as TextAsset;
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
				};
				_enemies = asset != null ? JsonConvert.DeserializeObject<List<Enemy>>(asset.text, settings) : new List<Enemy>();
			}
			return _enemies;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public List<Enemy> GetEnemies()
	{
		return new List<Enemy>(Enemies);
	}

	public bool GetEnemy(string enemyName, out Enemy enemy)
	{
		foreach (Enemy e in Enemies)
		{
			if (e.EnemyName.ToString() == enemyName)
			{
				enemy = e;
				return true;
			}
		}
		enemy = null;
		return false;
	}

	/// <summary>
	/// Joules to send the enemy; 0 for an enemy not in the catalogue.
	/// </summary>
	public int GetEnemyCost(EnemyName enemyName)
	{
		Enemy enemy;
		if (!GetEnemy(enemyName.ToString(), out enemy))
		{
			return 0;
		}
		Dictionary<int, ItemsManager.GameItem> items = DataManager.Instance.GameItemDictionary;
		if (items != null && items.ContainsKey(enemy.LabelId))
		{
			return items[enemy.LabelId].JouleCost;
		}
		return enemy.Cost;
	}
}
