using System.Collections.Generic;

/// <summary>
/// A dictionary whose missing keys read as the default value, so counters can be raised on names
/// never seen before.
/// </summary>
public class SmartDictionary<K, V> : Dictionary<K, V>
{
    public new V this[K key]
    {
        get
        {
            V value;
            TryGetValue(key, out value);
            return value;
        }
        set { base[key] = value; }
    }
}
