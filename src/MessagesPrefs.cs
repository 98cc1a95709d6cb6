/*
 * Persists a timestamp for each asked friend. The getter also marks the instance Dirty, because
 * callers change the returned dictionary directly, as Messages does when it records recipients.
 */
using UnityEngine;

public class MessagesPrefs : IPrefs
{
    // Private
    public SmartDictionary<string, int>    requestTimes = new SmartDictionary<string, int>();
    
    // Properties
    private static MessagesPrefs instance = new MessagesPrefs();
    public static MessagesPrefs Instance
    {
        get { return instance; }
    }

    public static SmartDictionary<string, int> RequestTimes
    {
        get { instance.Dirty = true; return instance.requestTimes; }
        set { instance.Dirty = true; instance.requestTimes = value; }
    }
}
