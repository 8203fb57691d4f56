// Stand-in for the "Unbiased Time" plug-in (native time-cheat guard): answers the machine's clock.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime _instance;

	public static UnbiasedTime Instance
	{
		get { return _instance ?? (_instance = new UnbiasedTime()); }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
