using System;

/// <summary>
/// The game's clock for the subscription's daily grants.
/// </summary>
public static class DateTimeUtils
{
	public static DateTime Now
	{
		get { return DateTime.Now; }
	}
}
