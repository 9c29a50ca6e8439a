/*
 * Registers six console commands that control enemy spawning through SpawnManager, each handler
 * returning a message for the console transcript. start_spawning, stop_spawning, max_threat and
 * spawn_rate all act on the strategy at index 0, and the last two also require it to be a
 * SpawningArea. spawn loads an enemy prefab by resource name and pushes it through a named
 * SpawnPoint, and clear_enemies hands removal to SpawnManager.
 */
using UnityEngine;
using System.Collections;

using SkyVuEngine.Core;
using SkyVuEngine.Core.Console;
using SkyVuEngine.Core.Spawner;

public class SpawningCommands : MonoBehaviour {
	void Start() {
		Command startSpawning = new Command() {
			Name = "start_spawning", Info = "Restarts all spawn points.",
			ExecuteCommand = new Command.Execute(StartSpawning)};
		Command stopSpawning = new Command() {
			Name = "stop_spawning", Info = "Prevents the game from automatically spawning enemies.",
			ExecuteCommand = new Command.Execute(StopSpawning)};
		Command spawn = new Command() {
			Name = "spawn", Info = "Usage: spawn <enemy_name> <spawn_point_name>\n\t\t\t\t\tSpawns a given enemy at the desired spawn point.",
			ExecuteCommand = new Command.Execute(Spawn)};
		Command clearEnemies = new Command() {
			Name = "clear_enemies", Info = "Removes all enemies from the field.",
			ExecuteCommand = new Command.Execute(ClearEnemies)};
		Command maxThreat = new Command() {
			Name = "max_threat", Info = "Usage: max_threat [max_threat]\n\t\t\t\t\tChanges the max threat of the spawning strategy, or displays the current max threat if no parameter is provided.",
			ExecuteCommand = new Command.Execute(MaxThreat)};
		Command spawnRate = new Command() {
			Name = "spawn_rate", Info = "Usage: spawn_rate [spawn_rate]\n\t\t\t\t\tChanges the spawn rate of the spawning strategy, or displays the current spawn rate if no parameter is provided.",
			ExecuteCommand = new Command.Execute(SpawnRate)};

		ConsoleManager.Instance.RegisterCommand(startSpawning);
		ConsoleManager.Instance.RegisterCommand(stopSpawning);
		ConsoleManager.Instance.RegisterCommand(spawn);
		ConsoleManager.Instance.RegisterCommand(clearEnemies);
		ConsoleManager.Instance.RegisterCommand(maxThreat);
		ConsoleManager.Instance.RegisterCommand(spawnRate);
	}

	#region Commands
	private string StartSpawning(string[] options) {
		// Only the strategy at index 0 is touched; a null result yields the no-strategy message
		// rather than an exception.
		ISpawningStrategy strategy = SpawnManager.Instance.GetSpawningStrategy(0);

		if (strategy != null) {
			// The flag is checked first so that repeating the command reports the current state
			// instead of setting it again.
			if (strategy.IsSpawning == false) {
				strategy.IsSpawning = true;
				return "Spawning started.";
			}
			else {
				return "Spawning already started!";
			}
		}
		else {
			return "There is no spawning strategy to start.";
		}
	}

	private string StopSpawning(string[] options) {
		ISpawningStrategy strategy = SpawnManager.Instance.GetSpawningStrategy(0);

		if (strategy != null) {
			if (strategy.IsSpawning == true) {
				strategy.IsSpawning = false;
				return "Spawning stopped.";
			}
			else {
				return "Spawning already stopped!";
			}
		}
		else {
			return "There is no spawning strategy to stop.";
		}
	}

	private string Spawn(string[] options) {
		// Both names are required; tokens after the second are ignored.
		if (options.Length < 2) {
			return "You must provide the name of an enemy and a spawn point.";
		}

		// Resources.Load looks the name up under Resources folders, so "Bat" must match a prefab
		// path there; a found asset that is not a GameObject with EnemyBase is rejected below.
		Object obj = Resources.Load(options[0]);

		if (obj == null) {
			return "There is no prefab with name " + options[0] + ".";
		}

		GameObject enemy = obj as GameObject;

		if ((enemy == null) || (enemy.GetComponent<EnemyBase>() == null)) {
			return options[0] + " is not an enemy.";
		}

		// GameObject.Find matches an active scene object by name, and that object must carry a
		// SpawnPoint component.
		GameObject spawnPointObj = GameObject.Find(options[1]);
		if ((spawnPointObj == null) || (spawnPointObj.GetComponent<SpawnPoint>() == null)) {
			return options[1] + " is not a spawn point.";
		}

		SpawnPoint spawnPoint = spawnPointObj.GetComponent<SpawnPoint>();
		spawnPoint.Queue(enemy);
		spawnPoint.Spawn();

		return "Spawned enemy " + options[0] + " at spawn point " + options[1] + ".";
	}

	private string ClearEnemies(string[] options) {
		SpawnManager.Instance.RemoveAllPlayers();
		return "All enemies cleared from field.";
	}

	private string MaxThreat(string[] options) {

		// The as cast yields null for any strategy that is not a SpawningArea, which gives the
		// same message as having no strategy.
		SpawningArea strategy = SpawnManager.Instance.GetSpawningStrategy(0) as SpawningArea;

		if (strategy != null) {
			if (options.Length > 0) {
				try {
					strategy.MaxThreat = System.Convert.ToInt32(options[0]);
					// The reply echoes the typed text, not the stored value, so "max_threat 007"
					// sets 7 but reports "007".
					return "Max threat set to " + options[0] + ".";
				}
				catch {
					return "Provided parameter is not an int.";
				}
			}
			else {
				return "Max threat is " + strategy.MaxThreat + ".";
			}
		}
		else {
			return "There is no spawning strategy to change the threat of.";
		}
	}

	private string SpawnRate(string[] options) {

		SpawningArea strategy = SpawnManager.Instance.GetSpawningStrategy(0) as SpawningArea;

		if (strategy != null) {
			if (options.Length > 0) {
				try {
					// Convert.ToSingle parses with the current culture, so "1.5" gives 1.5 where
					// the period is the decimal separator.
					strategy.SpawnRate = System.Convert.ToSingle(options[0]);
					return "Spawn rate set to " + options[0] + ".";
				}
				catch {
					return "Provided parameter is not a float.";
				}
			}
			else {
				return "Spawn rate is " + strategy.SpawnRate + ".";
			}
		}
		else {
			return "There is no spawning strategy to change the spawn rate.";
		}
	}
	#endregion
}
