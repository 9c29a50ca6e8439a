using System;
using System.Collections.Generic;
using System.Text;

namespace SkyVuEngine.Core.Data
{
	/// <summary>
	/// The part of the local save that holds the player's progress, currencies, ownership and record.
	/// </summary>
	public class PlayerDataComponent : DataComponent
	{
		/// <summary>
		/// Ten levels in each of the three campaigns.
		/// </summary>
		private const int NumberOfLevels = 30;

		/// <summary>
		/// Upgrade slots per tower: 0 and 1 are talent tree A, 2 and 3 tree B, 4 the premium talent.
		/// </summary>
		private const int NumberOfUpgradeSlots = 5;

		public string UserSelectedName = string.Empty;
		public string Cat = string.Empty;

		public int Freemium;
		public int Premium;
		public int Experience;
		public int FortressLevel;
		public int PlayerRank = 1000;

		public int CurrentCampaign = 1;
		public int CurrentLevel = 1;
		public List<int> LevelProgress = new List<int>(new int[NumberOfLevels]);

		public int Wins;
		public int Losses;
		public int WinStreak;
		public int RiggsWins;
		public int OliverWins;
		public int GrahamWins;
		public int TillmanWins;

		public int DayPlayed;
		public int LastDayPlayed;
		public int DayOfLastWin;

		public int ConsumableGrenades;
		public int ConsumableFreeze;
		public int ConsumableCooldown;
		public bool GrenadeUsed;

		public List<string> Achievements = new List<string>();
		public List<string> Avatars = new List<string>();
		public string CurrentAvatar = string.Empty;

		/// <summary>
		/// Label ids of the towers, enemies and unlocks the player owns.
		/// </summary>
		public HashSet<int> OwnedGameItems = new HashSet<int>();

		public List<string> GeneratorTowers = new List<string>();
		public List<string> OffenseTowers = new List<string>();
		public List<string> DefenceTowers = new List<string>();
		public List<string> DemoTowers = new List<string>();
		public List<string> Enemies = new List<string>();

		/// <summary>
		/// Bought upgrade levels of every tower, hero weapon and fortress.
		/// </summary>
		public Dictionary<TowerName, List<int>> SavedUpgradeData = NewUpgradeData();

		public bool SuccessfullyUpdatedEconomy = true;
		public bool SuccessfullyUpdatedCustomData = true;

		/// <summary>
		/// One digit per level, its stars: "3210..." for the server copy of the progress.
		/// </summary>
		public string CampaignProgressString
		{
			get
			{
				StringBuilder progress = new StringBuilder();
				foreach (int stars in LevelProgress)
				{
					progress.Append(stars);
				}
				return progress.ToString();
			}
		}

		/// <summary>
		/// Writes the towers that have any upgrade as "Name:a,b,c,d,e;" entries, for the server copy of
		/// the save.
		/// </summary>
		public string WriteUpgradeDataString(Dictionary<TowerName, List<int>> saveData)
		{
			StringBuilder data = new StringBuilder();
			if (saveData != null)
			{
				foreach (KeyValuePair<TowerName, List<int>> tower in saveData)
				{
					if (tower.Value.Exists(level => level > 0))
					{
						data.Append(tower.Key).Append(':').Append(string.Join(",", tower.Value.ConvertAll(level => level.ToString()).ToArray())).Append(';');
					}
				}
			}
			return data.ToString();
		}

		/// <summary>
		/// Reads a string written by WriteUpgradeDataString. A bought level is never lost, so each slot
		/// keeps the higher of its saved and read level; entries that do not parse are skipped.
		/// </summary>
		public void LoadUpgradeDataString(string data)
		{
			if (SavedUpgradeData == null)
			{
				SavedUpgradeData = NewUpgradeData();
			}

			foreach (string entry in data.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				TowerName towerName;
				if (parts.Length != 2 || !Enum.TryParse(parts[0], out towerName))
				{
					continue;
				}

				string[] levels = parts[1].Split(',');
				List<int> saved = SavedUpgradeData[towerName];
				for (int i = 0; i < levels.Length && i < saved.Count; i++)
				{
					int? level = SkyVu.Common.Parsers.ParseInt(levels[i]);
					if (level.HasValue && level.Value > saved[i])
					{
						saved[i] = level.Value;
					}
				}
			}
		}

		private static Dictionary<TowerName, List<int>> NewUpgradeData()
		{
			Dictionary<TowerName, List<int>> upgradeData = new Dictionary<TowerName, List<int>>();
			foreach (TowerName towerName in Enum.GetValues(typeof(TowerName)))
			{
				upgradeData.Add(towerName, new List<int>(new int[NumberOfUpgradeSlots]));
			}
			return upgradeData;
		}
	}
}
