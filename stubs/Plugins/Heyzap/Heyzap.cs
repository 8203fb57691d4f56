// Stand-in for the Heyzap Ads SDK (namespace Heyzap): no ad network here, so no ad is ever available; every fetch or show reports its failure to the display listener.
namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start(string publisherId, int options)
		{
			UnityEngine.Debug.Log("Heyzap: started for " + publisherId + "; no ad network here");
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private static AdDisplayListener _listener;

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			_listener = listener;
		}

		public static bool IsAvailable()
		{
			return false;
		}

		public static void Fetch()
		{
			_listener?.Invoke("fetch_failed", "default");
		}

		public static void Show()
		{
			_listener?.Invoke("failed", "default");
		}
	}

	public static class HZInterstitialAd
	{
		public static bool IsAvailable()
		{
			return false;
		}

		public static void Show()
		{
			UnityEngine.Debug.Log("Heyzap: no interstitial available");
		}
	}
}
