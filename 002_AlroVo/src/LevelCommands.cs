/*
 * Registers six console commands with ConsoleManager at Start. Each handler takes the tokens typed
 * after the command name and returns a message for the console transcript. Scene and level
 * commands forward to Application.LoadLevel or CampaignManager, and the economy commands adjust
 * LevelManager's value. The campaign and economy handlers check that their manager instance exists
 * and that needed arguments are present, returning a message instead of acting otherwise.
 */
using UnityEngine;

using SkyVuEngine.Core;
using SkyVuEngine.Core.Console;

public class LevelCommands : MonoBehaviour {
	void Start() {
		Command loadScene = new Command() {
			Name = "load_scene", Info = "Usage: load_scene <level_name>\n\t\t\t\t\tWARNING: This will load a scene indescriminately, so make sure the scene name you provide exists.",
			ExecuteCommand = new Command.Execute(LoadScene)};
		Command loadLevel = new Command() {
			Name = "load_level", Info = "Usage: load_level <level_number>\n\t\t\t\t\tLoads a specific level in the current campaign.",
			ExecuteCommand = new Command.Execute(LoadLevel)};
		Command nextLevel = new Command() {
			Name = "next_level", Info = "Loads the next level in the campaign",
			ExecuteCommand = new Command.Execute(NextLevel)};
		Command previousLevel = new Command() {
			Name = "previous_level", Info = "Loads the previous level in the campaign",
			ExecuteCommand = new Command.Execute(PreviousLevel)};
		Command increaseEconomy = new Command() {
			Name = "increase_economy", Info = "Usage: increase_economy [increment]\n\t\t\t\t\tIncreases the economy by the given amount.",
			ExecuteCommand = new Command.Execute(IncreaseEconomy)};
		Command decreaseEconomy = new Command() {
			Name = "decrease_economy", Info = "Usage: decrease_economy [decrement]\n\t\t\t\t\tDecreases the economy by the given amount.",
			ExecuteCommand = new Command.Execute(DecreaseEconomy)};

		ConsoleManager.Instance.RegisterCommand(loadScene);
		ConsoleManager.Instance.RegisterCommand(loadLevel);
		ConsoleManager.Instance.RegisterCommand(nextLevel);
		ConsoleManager.Instance.RegisterCommand(previousLevel);
		ConsoleManager.Instance.RegisterCommand(increaseEconomy);
		ConsoleManager.Instance.RegisterCommand(decreaseEconomy);
	}

	#region Commands
	/// <summary>
	/// Only the first option is used; any extra tokens are ignored.
	/// </summary>
	private string LoadScene(string[] options) {
		if (options.Length > 0) {
			Application.LoadLevel(options[0]);
			return "Level " + options[0] + " loaded.";
		}
		else {
			return "You must first provide a level to load.";
		}
	}

	private string LoadLevel(string[] options) {
		if (options.Length > 0) {
			int level;
			// Convert.ToInt32 throws on text such as "two" or on values outside int range, and the
			// catch turns that into a message: "load_level 3" loads level 3, while "load_level
			// 3.5" is rejected.
			try {
				level = System.Convert.ToInt32(options[0]);
			}
			catch (System.Exception) {
				return "Level number must be an integer.";
			}

			if (CampaignManager.Instance != null) {
				CampaignManager.Instance.LoadAndStartLevel(level, false, false);
				// The message reads back CurrentCampaign and CurrentLevel after the load call,
				// reporting what the manager now holds, e.g. "Loaded level 1.3.".
				return "Loaded level " + CampaignManager.Instance.CurrentCampaign + "." + CampaignManager.Instance.CurrentLevel + ".";
			}
			else {
				return "Can only load a level in the campaign!";
			}
		}
		else {
			return "You must provide a level number.";
		}
	}

	private string PreviousLevel(string[] options) {
		if (CampaignManager.Instance != null) {
		    int currentLevel = CampaignManager.Instance.CurrentLevel;
		    // Level 1 has no predecessor, so the current level is reloaded instead; from level 4
		    // it loads level 3.
		    if (CampaignManager.Instance.CurrentLevel == 1)
		    {
		        CampaignManager.Instance.LoadAndStartCurrentLevel(false, false);
		    }
		    else
		    {
		        --currentLevel;
		        CampaignManager.Instance.LoadAndStartLevel(currentLevel, false, false);
		    }
		    
		    // Also reports the campaign and level the manager holds after the load call.
		    return "Loaded level " + CampaignManager.Instance.CurrentCampaign + "." + CampaignManager.Instance.CurrentLevel + ".";
		}
		else {
			return "Can only load previous level in the campaign!";
		}
	}

	private string NextLevel(string[] options) {
		if (CampaignManager.Instance != null) {
			CampaignManager.Instance.LoadAndStartNextLevel(false);
			return "Loaded level " + CampaignManager.Instance.CurrentCampaign + "." + CampaignManager.Instance.CurrentLevel + ".";
		}
		else {
			return "Can only load next level in the campaign!";
		}
	}

	private string IncreaseEconomy(string[] options) {
		if (LevelManager.Instance != null) {
			// With no argument the command only reports the economy, so "increase_economy" alone
			// is a query and "increase_economy 50" adds 50.
			if (options.Length > 0) {
				try {
					LevelManager.Instance.IncreaseEconomy(System.Convert.ToInt32(options[0]));
					return "Economy increased to " + LevelManager.Instance.Economy + ".";
				}
				catch {
					return "Provided parameter must be an int.";
				}
			}
			else {
				return "Economy is " + LevelManager.Instance.Economy + ".";
			}
		}
		else {
			return "You can't access the economy here because there is no LevelManager.";
		}
	}

	private string DecreaseEconomy(string[] options) {
		if (LevelManager.Instance != null) {
			// Mirrors IncreaseEconomy: no argument reports the current value, and
			// "decrease_economy 20" subtracts through LevelManager.DecreaseEconomy.
			if (options.Length > 0) {
				try {
					LevelManager.Instance.DecreaseEconomy(System.Convert.ToInt32(options[0]));
					return "Economy decreased to " + LevelManager.Instance.Economy + ".";
				}
				catch {
					return "Provided parameter must be an int.";
				}
			}
			else {
				return "Economy is " + LevelManager.Instance.Economy + ".";
			}
		}
		else {
			return "You can't access the economy here because there is no LevelManager.";
		}
	}
	#endregion
}
