// Stand-in for the maker's game network service: the console program that runs it.
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace SkyVu.StandIn
{
	/// <summary>
	/// dotnet run --project stubs/GameServer [--port N]: serves on 127.0.0.1, by default on the port
	/// of SkyVuSettings.DefaultServiceUrl, until stopped, with the game's content from Content.json.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = new Uri(SkyVuSettings.DefaultServiceUrl).Port;
			int index = Array.IndexOf(args, "--port");
			if (index >= 0 && index + 1 < args.Length)
			{
				port = int.Parse(args[index + 1]);
			}

			GameServer server = new GameServer();
			LoadContent(server);
			server.Start(port);
			Console.WriteLine("Game network stand-in listening on " + server.Url + " (point the game at it with " + SkyVuSettings.ServiceUrlVariable + ")");
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Fills the server's content lists (settings, news, achievements, game items by label id,
		/// bundles and their items, coin and gem packs) from Content.json beside the program.
		/// </summary>
		public static void LoadContent(GameServer server)
		{
			JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content.json")), server);
		}
	}
}
