// Stand-in for the OneSignal Unity SDK (remote push): takes the calls the game makes; no push server is reached.
using System.Collections.Generic;

public class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		Notification
	}

	public sealed class Builder
	{
		public Builder Settings(Dictionary<string, bool> settings)
		{
			return this;
		}

		public void EndInit()
		{
		}
	}

	public static OSInFocusDisplayOption inFocusDisplayType;

	public static Builder StartInit(string appId)
	{
		return new Builder();
	}
}
