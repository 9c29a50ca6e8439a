using SkyVuEngine.Core.Console;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The developer console: commands the game's scripts register are run by name with their options.
/// </summary>
public class DebugConsoleTests
{
	[Fact]
	public void ExitCommandRegisteredByTheConsoleRunsByName()
	{
		Player.Reset();
		new GameObject("ConsoleDebugger").AddComponent<ConsoleDebugger>();
		Player.RunFrame();

		Assert.Equal("Bye!\n", ConsoleManager.Instance.ExecuteCommand("exit", new string[0]));
		Assert.Empty(Player.Exceptions);
	}
}
