/*
 * Runs iterator-based coroutines from a single Update loop. Active coroutines sit in one list and
 * are stepped once per Update. A yielded float, IEnumerator, Coroutine or WWW moves the coroutine
 * into a matching waiting list, paired by index with a parallel argument list. Later passes in the
 * same Update move coroutines whose wait has ended back to the active list, so they resume on the
 * next Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DalrilinCoroutine : SingletonBehaviour<DalrilinCoroutine>
{
    /// <summary>
    /// All lists are static and shared program-wide; each waiting list and its Argument list must
    /// stay the same length, index for index.
    /// </summary>
    private static List<Coroutine>	coroutines = new List<Coroutine>();
    private static List<Coroutine>	coroutinesWaiting = new List<Coroutine>();
    private static List<float>		coroutinesWaitingArgument = new List<float>();
    private static List<Coroutine>	coroutinesChained = new List<Coroutine>();
    private static List<Coroutine>	coroutinesChainedArgument = new List<Coroutine>();
    private static List<Coroutine>	coroutinesWWW = new List<Coroutine>();
    private static List<WWW>		coroutinesWWWArgument = new List<WWW>();

    public static void Add(Coroutine coroutine)
    {
        coroutines.Add(coroutine);
    }

    /// <summary>
    /// The active list is searched first, then each waiting list; only the first match is removed,
    /// together with its paired argument, and an unknown coroutine is ignored.
    /// </summary>
    public static void Remove(Coroutine coroutine)
    {
        int index;

        index = coroutines.IndexOf(coroutine);
        if (index != -1)
        {
            coroutines.RemoveAt(index);

            return;
        }

        index = coroutinesWaiting.IndexOf(coroutine);
        if (index != -1)
        {
            coroutinesWaiting.RemoveAt(index);
            coroutinesWaitingArgument.RemoveAt(index);

            return;
        }

        index = coroutinesChained.IndexOf(coroutine);
        if (index != -1)
        {
            coroutinesChained.RemoveAt(index);
            coroutinesChainedArgument.RemoveAt(index);

            return;
        }

        index = coroutinesWWW.IndexOf(coroutine);
        if (index != -1)
        {
            coroutinesWWW.RemoveAt(index);
            coroutinesWWWArgument.RemoveAt(index);

            return;
        }
    }

    private void Update()
    {
        for (int i = 0; i < coroutines.Count; i++)
        {
            // An owner that compares equal to null, as a destroyed one does, drops the coroutine
            // for good.
            if (coroutines[i].MonoBehaviour == null)
            {
                coroutines.RemoveAt(i);
                i--;
            }
            else
            {
                // A disabled owner or inactive object leaves the coroutine in the list without
                // stepping it, so it resumes when re-enabled; waits in the other lists keep
                // counting regardless.
                if (coroutines[i].MonoBehaviour.enabled && coroutines[i].MonoBehaviour.gameObject.activeInHierarchy)
                {
                    coroutines[i].Next();

                    if (!coroutines[i].IsDone)
                    {
                        object current = coroutines[i].Current;

                        // Null keeps the coroutine in the active list to be stepped again on the
                        // next Update.
                        if (current == null)
                        {

                        }
                        else if (current is float)
                        {
                            coroutinesWaiting.Add(coroutines[i]);
                            coroutinesWaitingArgument.Add((float)current);
                            // Decrementing i after each removal keeps the loop from skipping the
                            // element that shifts into index i.
                            coroutines.RemoveAt(i);
                            i--;
                        }
                        else if (current is IEnumerator)
                        {
                            coroutinesChained.Add(coroutines[i]);
                            // A yielded iterator is wrapped in a new Coroutine with the same
                            // owner, and the parent waits until that child reports IsDone.
                            coroutinesChainedArgument.Add(Coroutine.Create(coroutines[i].MonoBehaviour, (IEnumerator)current));
                            coroutines.RemoveAt(i);
                            i--;
                        }
                        else if (current is Coroutine)
                        {
                            coroutinesChained.Add(coroutines[i]);
                            coroutinesChainedArgument.Add((Coroutine)current);
                            coroutines.RemoveAt(i);
                            i--;
                        }
                        else if (current is WWW)
                        {
                            coroutinesWWW.Add(coroutines[i]);
                            coroutinesWWWArgument.Add((WWW)current);
                            coroutines.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            throw new NotSupportedException("Unexpected object of type " + current.GetType() + " yielded from coroutine.");
                        }
                    }
                    else
                    {
                        coroutines.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        for (int i = 0; i < coroutinesWaiting.Count; i++)
        {
            // This pass runs right after the moves above, so a yield of 0 returns to the active
            // list in the same Update. A yield of 0.05 with 0.02 second frames counts 0.03, 0.01,
            // then -0.01, and is moved back on the fourth Update.
            if (coroutinesWaitingArgument[i] > 0)
            {
                coroutinesWaitingArgument[i] -= Time.deltaTime;
            }
            else
            {
                coroutines.Add(coroutinesWaiting[i]);
                coroutinesWaiting.RemoveAt(i);
                coroutinesWaitingArgument.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < coroutinesChained.Count; i++)
        {
            // Only completion of the awaited coroutine is checked; the waiting coroutine's owner
            // state does not matter here.
            if (coroutinesChainedArgument[i].IsDone)
            {
                coroutines.Add(coroutinesChained[i]);
                coroutinesChained.RemoveAt(i);
                coroutinesChainedArgument.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < coroutinesWWW.Count; i++)
        {
            if (coroutinesWWWArgument[i].isDone)
            {
                coroutines.Add(coroutinesWWW[i]);
                coroutinesWWW.RemoveAt(i);
                coroutinesWWWArgument.RemoveAt(i);
                i--;
            }
        }
    }
}
