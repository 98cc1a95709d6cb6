using UnityEngine;

/// <summary>
/// Gives the scene's one T. It is looked up on first use, not registered in Awake, because the
/// subclasses define their own Awake.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed object compares equal to null, so a rebuilt level's object is found
            // again. FindObjectsOfTypeAll also finds inactive objects, such as the hidden menu.
            if (instance == null)
            {
                T[] all = Resources.FindObjectsOfTypeAll<T>();
                instance = all.Length > 0 ? all[0] : null;
            }

            return instance;
        }
    }
}
