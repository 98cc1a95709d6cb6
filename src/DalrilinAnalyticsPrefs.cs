/*
 * Keeps a pending-events flag and a list of analytics events on one static instance, whose static
 * setters set Dirty on each write.
 */
using System.Collections.Generic;

public class DalrilinAnalyticsPrefs : IPrefs
{
    public bool hasPendingEvents = false;

    public List<AnalyticsEvent> list = new List<AnalyticsEvent>();

    private static DalrilinAnalyticsPrefs instance = new DalrilinAnalyticsPrefs();
    public static DalrilinAnalyticsPrefs Instance { get { return instance; } }

    public static bool HasPendingEvents { get { return instance.hasPendingEvents; } set { instance.Dirty = true; instance.hasPendingEvents = value; } }

    /// <summary>
    /// Reading List sets Dirty as well, since events can be added to the returned list without a
    /// setter.
    /// </summary>
    public static List<AnalyticsEvent> List { get { instance.Dirty = true; return instance.list; } set { instance.Dirty = true; instance.list = value; } }
}
