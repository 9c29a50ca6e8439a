// Stand-in for the maker's engine library (SkyVuEngine.Core.Managers): one shared instance of a plain class.
namespace SkyVuEngine.Core.Managers
{
	/// <summary>
	/// Instance is made on first use and kept for the life of the program.
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}
	}
}
