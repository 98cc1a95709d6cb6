using System;

public static class DateTimeExt
{
	private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Unix seconds now.
	/// </summary>
	public static int Timestamp
	{
		get { return DateTime.UtcNow.ToUnixTime(); }
	}

	/// <summary>
	/// Converts to universal time first, so local times stay consistent across DST changes.
	/// </summary>
	public static int ToUnixTime(this DateTime time)
	{
		return (int)(time.ToUniversalTime() - epoch).TotalSeconds;
	}

	/// <summary>
	/// Not converted to local time: callers also pass a duration and show it as "mm:ss".
	/// </summary>
	public static DateTime FromUnixTime(this int seconds)
	{
		return epoch.AddSeconds(seconds);
	}
}
