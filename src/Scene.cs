using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the UI scenes additively and keeps their roots across later level loads, since their
/// popups are shown from every scene.
/// </summary>
public static class Scene
{
    private static List<AsyncOperation> loads = new List<AsyncOperation>();

    /// <summary>
    /// The mean progress of all loads; exactly 1 once every load is done.
    /// </summary>
    public static float Progress
    {
        get
        {
            float progress = 0f;
            bool done = true;

            for (int i = 0; i < loads.Count; i++)
            {
                progress += loads[i].progress;
                done = done && loads[i].isDone;
            }

            return done ? 1f : progress / loads.Count;
        }
    }

    public static void Load(string sceneName)
    {
        AsyncOperation load = Application.LoadLevelAdditiveAsync(sceneName);
        loads.Add(load);

        // Menu is not kept: Main.Transition("Menu") loads it again with Application.LoadLevel.
        if (sceneName != "Menu")
            Coroutine.Create(CoroutineKeep(sceneName, load));
    }

    /// <summary>
    /// Once loaded, the scene's root (the object named after the scene) survives level loads.
    /// </summary>
    private static IEnumerator CoroutineKeep(string sceneName, AsyncOperation load)
    {
        while (!load.isDone)
            yield return null;

        GameObject root = GameObject.Find("/" + sceneName);

        if (root != null)
            Object.DontDestroyOnLoad(root);
    }
}
