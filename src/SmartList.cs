using System.Collections.Generic;

/// <summary>
/// A list that grows on demand: reading past the end gives the default value, and writing past
/// the end fills the gap with defaults. Fresh prefs hold empty lists that callers index at once.
/// </summary>
public class SmartList<T> : List<T>
{
    public new T this[int index]
    {
        get { return index < Count ? base[index] : default(T); }
        set
        {
            while (Count <= index)
                Add(default(T));

            base[index] = value;
        }
    }
}
