// Stand-in for the AppsFlyer Unity plug-in: keeps each event it is sent instead of posting it.
using System.Collections.Generic;

public static class AFInAppEvents
{
	public const string PURCHASE = "af_purchase";
	public const string CONTENT_ID = "af_content_id";
	public const string REVENUE = "af_revenue";
	public const string CURRENCY = "af_currency";
}

public static class AppsFlyer
{
	/// <summary>Every event tracked with its values (read by tests).</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string> { { "value", eventValue } }));
	}
}
