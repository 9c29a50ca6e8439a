using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's wallet and experience, on DataManager's data: spends coins (freemium) and gems
/// (premium), banks a match's rewards until the results screen commits them, and works out the
/// player's level and the rewards of each new level.
/// </summary>
public class PlayerController : MonoBehaviour
{
	private static PlayerController _instance;

	[SerializeField]
	private int _firstLevelExperience = 500;

	[SerializeField]
	private int _experienceIncreasePerLevel = 250;

	/// <summary>
	/// The avatar given at level 2, then one per level after it.
	/// </summary>
	[SerializeField]
	private List<string> _levelUpAvatars = new List<string> { "OliverAvatar", "GrahamAvatar", "RiggsAvatar", "TillmanAvatar", "AstoriaAvatar" };

	[SerializeField]
	private int _levelUpGrenades = 2;

	[SerializeField]
	private int _levelUpGems = 1;

	private int _experienceBank;
	private int _freemiumBank;
	private int _premiumBank;

	public static PlayerController Instance
	{
		get { return _instance; }
	}

	#region Bank
	public int ExperienceBank { get { return _experienceBank; } }
	public int FreemiumBank { get { return _freemiumBank; } }
	public int PremiumBank { get { return _premiumBank; } }

	public void BankExperience(int amount)
	{
		_experienceBank += amount;
	}

	public void BankFreemium(int amount)
	{
		_freemiumBank += amount;
	}

	public void BankPremium(int amount)
	{
		_premiumBank += amount;
	}

	/// <summary>
	/// Adds what was banked to the player's experience and currencies, empties the bank and saves.
	/// </summary>
	public void RewardBank()
	{
		DataManager.Instance.Experience += _experienceBank;
		DataManager.Instance.Freemium += _freemiumBank;
		DataManager.Instance.Premium += _premiumBank;

		_experienceBank = 0;
		_freemiumBank = 0;
		_premiumBank = 0;

		DataManager.Instance.SaveDataLocally();
		UpdateServerEconomy();
	}
	#endregion

	#region Spending
	/// <summary>
	/// Pays a price: in gems when it has a premium part, otherwise in coins. A price the player
	/// can't pay is refused and nothing is taken; with requestIAP the player is then offered the
	/// pack that covers the shortfall.
	/// </summary>
	public bool Spend(int freemium, int premium, bool requestIAP = false)
	{
		if (premium > 0)
		{
			if (DataManager.Instance.Premium < premium)
			{
				RequestIAP(0, premium, requestIAP);
				return false;
			}
			DataManager.Instance.Premium -= premium;
		}
		else if (freemium > 0)
		{
			if (DataManager.Instance.Freemium < freemium)
			{
				RequestIAP(freemium, 0, requestIAP);
				return false;
			}
			DataManager.Instance.Freemium -= freemium;
		}
		else
		{
			return true;
		}

		UpdateServerEconomy();
		return true;
	}

	private void RequestIAP(int freemium, int premium, bool requestIAP)
	{
		if (requestIAP && IAPManager.Instance != null)
		{
			IAPManager.Instance.RequestIAP(freemium, premium);
		}
	}

	/// <summary>
	/// The game network keeps the currencies too; while the player is logged in it is told the new
	/// amounts.
	/// </summary>
	private void UpdateServerEconomy()
	{
		if (FortressGameManager.Instance.IsConnected)
		{
			LoginManager.Instance.UpdateEconomy();
		}
	}
	#endregion

	#region Levels
	/// <summary>
	/// The player's level, from 1, worked out from the total experience.
	/// </summary>
	public int CurrentLevel
	{
		get
		{
			int level = 1;
			int experienceLeft = DataManager.Instance.Experience;
			while (experienceLeft >= ExperienceForLevel(level))
			{
				experienceLeft -= ExperienceForLevel(level);
				level++;
			}
			return level;
		}
	}

	/// <summary>
	/// The experience gained within the current level.
	/// </summary>
	public int CurrentExperience
	{
		get
		{
			int experienceLeft = DataManager.Instance.Experience;
			for (int level = 1; level < CurrentLevel; level++)
			{
				experienceLeft -= ExperienceForLevel(level);
			}
			return experienceLeft;
		}
	}

	/// <summary>
	/// The experience the current level takes to pass.
	/// </summary>
	public int NextLevelExperience
	{
		get { return ExperienceForLevel(CurrentLevel); }
	}

	private int ExperienceForLevel(int level)
	{
		return _firstLevelExperience + (level - 1) * _experienceIncreasePerLevel;
	}

	/// <summary>
	/// What reaching this level gives: grenades ("Grenade"), gems ("Gem") and the level's avatar,
	/// as the award window reads them. Level 1 gives nothing.
	/// </summary>
	public List<string> LevelUpRewards(int level)
	{
		List<string> rewards = new List<string>();
		if (level < 2)
		{
			return rewards;
		}

		for (int i = 0; i < _levelUpGrenades; i++)
		{
			rewards.Add("Grenade");
		}
		for (int i = 0; i < _levelUpGems; i++)
		{
			rewards.Add("Gem");
		}

		string avatar = LevelUpAvatar(level);
		if (avatar != null)
		{
			rewards.Add(avatar);
		}
		return rewards;
	}

	private string LevelUpAvatar(int level)
	{
		int index = level - 2;
		return index >= 0 && index < _levelUpAvatars.Count ? _levelUpAvatars[index] : null;
	}
	#endregion

	#region Avatars
	public void AddAvatar(string avatarName)
	{
		if (!DataManager.Instance.Avatars.Contains(avatarName))
		{
			DataManager.Instance.Avatars.Add(avatarName);
		}
	}

	/// <summary>
	/// Gives the player every avatar of the levels it has reached, e.g. after its experience was
	/// loaded from the game network.
	/// </summary>
	public void CheckAvatars()
	{
		int currentLevel = CurrentLevel;
		for (int level = 2; level <= currentLevel; level++)
		{
			string avatar = LevelUpAvatar(level);
			if (avatar != null)
			{
				AddAvatar(avatar);
			}
		}
	}
	#endregion

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
