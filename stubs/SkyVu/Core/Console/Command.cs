// Stand-in for the maker's engine library (SkyVuEngine.Core.Console): a command of the debug console.
namespace SkyVuEngine.Core.Console
{
	/// <summary>
	/// A named console command; ExecuteCommand runs it with the words typed after its name and gives
	/// the text the console shows.
	/// </summary>
	public class Command
	{
		public delegate string Execute(string[] options);

		public string Name { get; set; }
		public string Info { get; set; }
		public Execute ExecuteCommand { get; set; }
	}
}
