using System.Collections.Generic;

/// <summary>
/// One queued analytics event, kept in DalrilinAnalyticsPrefs until the server has it.
/// </summary>
public class AnalyticsEvent
{
    public int timestamp;
    public string name;
    public Dictionary<string, string> arguments;
}
