// Stand-in for the maker's engine library (SkyVuEngine.Core.Console): the debug console's command registry.
using System.Collections.Generic;
using SkyVuEngine.Core.Managers;

namespace SkyVuEngine.Core.Console
{
	/// <summary>
	/// Holds the registered commands by name and runs them. Registering a name again replaces the
	/// earlier command, so a scene that registers its commands each time it loads keeps the newest.
	/// </summary>
	public class ConsoleManager : Singleton<ConsoleManager>
	{
		private Dictionary<string, Command> _commands = new Dictionary<string, Command>();

		public void RegisterCommand(Command command)
		{
			_commands[command.Name] = command;
		}

		/// <summary>
		/// Runs the command called name with the given options and returns its result text, or says
		/// that no such command is registered.
		/// </summary>
		public string ExecuteCommand(string name, string[] options)
		{
			Command command;
			if (!_commands.TryGetValue(name, out command))
			{
				return "Unknown command: " + name;
			}
			return command.ExecuteCommand(options);
		}
	}
}
