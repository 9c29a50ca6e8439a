// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): one line of a level's dialog.
namespace SkyVuEngine.SkyVuNetwork.Client
{
	/// <summary>
	/// A dialog as DialogManager hands it to a level (its "pre" and "post" dialogs); a dialog with no
	/// Text is not run.
	/// </summary>
	public class Statement
	{
		public string Text { get; set; }
	}
}
