namespace SkyVuEngine.Core.Data
{
	/// <summary>
	/// The part of the local save that holds the player's options; Speed is a GameSpeed value.
	/// </summary>
	public class GameOptionsComponent : DataComponent
	{
		public bool Music = true;
		public bool Sound = true;
		public bool Voice = true;
		public bool Dialogue = true;
		public int Speed;
	}
}
