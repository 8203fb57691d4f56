namespace Assets.Scripts.Extentions
{
	/// <summary>
	/// Usings:
	/// static public SomeClassType Object
	/// { 
	///		get { return Singleton<SomeClassType>.Instance; } 
	/// }
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		public Singleton()
		{
		}

		private static T _instance = null;

		public static T Instance
		{
			get
			{
				return _instance ?? (_instance = new T());
			}
		}
	}
}
