using System.Collections;
using UnityEngine;

/// <summary>
/// A routine stepped by DalrilinCoroutine while its owner is enabled and active. It can be
/// yielded from another routine, which then waits until it is done.
/// </summary>
public class Coroutine
{
    private MonoBehaviour monoBehaviour;
    private IEnumerator routine;
    private bool isDone;

    public MonoBehaviour MonoBehaviour
    {
        get { return monoBehaviour; }
    }

    public bool IsDone
    {
        get { return isDone; }
    }

    public object Current
    {
        get { return routine.Current; }
    }

    /// <summary>
    /// Without an owner the routine belongs to DalrilinCoroutine, which lives across scene loads.
    /// </summary>
    public static Coroutine Create(IEnumerator routine)
    {
        return Create(DalrilinCoroutine.Instance, routine);
    }

    public static Coroutine Create(MonoBehaviour owner, IEnumerator routine)
    {
        Coroutine coroutine = new Coroutine();
        coroutine.monoBehaviour = owner;
        coroutine.routine = routine;
        DalrilinCoroutine.Add(coroutine);

        return coroutine;
    }

    public void Next()
    {
        if (!routine.MoveNext())
            isDone = true;
    }

    /// <summary>
    /// Marks it done too, so a routine waiting for it goes on.
    /// </summary>
    public void Stop()
    {
        DalrilinCoroutine.Remove(this);
        isDone = true;
    }
}
