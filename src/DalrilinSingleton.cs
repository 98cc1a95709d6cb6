/*
 * Looks up the T component on the Dalrilin object on the first read of Instance and returns that
 * cached reference afterwards.
 */
using UnityEngine;

public class DalrilinSingleton<T> : MonoBehaviour where T : Component
{
    /// <summary>
    /// Static fields exist once per closed generic type, so each T keeps its own cache and flag.
    /// </summary>
    private static bool initialized = false;

    private static T instance;

    internal static T Instance
    {
        get
        {
            if (!initialized)
            {
                instance = Dalrilin.Instance.GetComponent<T>();
                // When the component is missing, initialized stays false, so the next read
                // searches again.
                if (instance == null) throw new UnityException("No " + typeof(T).Name + " component is attached to the Dalrilin prefab.");
                initialized = true;
            }

            return instance;
        }
    }
}
