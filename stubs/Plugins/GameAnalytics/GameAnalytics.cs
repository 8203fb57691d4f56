// Stand-in for the GameAnalytics Unity SDK: keeps each event it is sent instead of posting it.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	/// <summary>
	/// The SDK also has Undefined (0) in both enums, plus Sink (2), Start (1) and Fail (3); these
	/// stubs lack them.
	/// </summary>
	public enum GAResourceFlowType
	{
		Source = 1,
	}

	public enum GAProgressionStatus
	{
		Complete = 2,
	}

	public static class GameAnalytics
	{
		/// <summary>Every event sent, as "kind:field:field..." (read by tests).</summary>
		public static readonly List<string> Events = new List<string>();

		public static void NewDesignEvent(string eventName)
		{
			Events.Add("design:" + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Events.Add("design:" + eventName + ":" + eventValue);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Events.Add("resource:" + flowType + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Events.Add("progression:" + progressionStatus + ":" + progression01 + ":" + score);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Events.Add("business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);
		}
	}
}
