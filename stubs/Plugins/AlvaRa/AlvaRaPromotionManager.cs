// Stand-in for the AlvaRa cross-promotion plug-in (namespace Assets.AlvaRa): no promotion network here, so no custom ad is ever displayed.
namespace Assets.AlvaRa
{
	public static class AlvaRaPromotionManager
	{
		public static bool TryDisplayCustomAd()
		{
			return false;
		}

		public static void HideCustomAd(bool immediately)
		{
		}
	}
}
