// Stand-in for the OneSignal Unity SDK (remote push): keeps the app id and settings it is started with; no push server is reached.
using System.Collections.Generic;

public class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		Notification
	}

	public sealed class Builder
	{
		internal string AppId;
		internal Dictionary<string, bool> SettingsValues = new Dictionary<string, bool>();

		public Builder Settings(Dictionary<string, bool> settings)
		{
			SettingsValues = settings;
			return this;
		}

		public void EndInit()
		{
			StartedAppId = AppId;
			StartedSettings = SettingsValues;
		}
	}

	public static OSInFocusDisplayOption inFocusDisplayType;

	/// <summary>The app id and settings of the last EndInit (device side, read by tests).</summary>
	public static string StartedAppId;
	public static Dictionary<string, bool> StartedSettings;

	public static Builder StartInit(string appId)
	{
		return new Builder { AppId = appId };
	}
}
