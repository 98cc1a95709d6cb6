/*
 * Finds the "Muzzle" and "Grip" child objects once on wake and exposes them, along with a facing
 * offset in degrees. If the object has an animation component, a never-ending coroutine replays
 * "Idle", yielding a random value between the shared config's min and max before each replay.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour
{
    public static Config config = new Config();

    public float Facing
    {
        get
        {
            return facing;
        }
    }

    public GameObject Muzzle
    {
        get
        {
            return muzzle;
        }
    }

    public GameObject Grip
    {
        get
        {
            return grip;
        }
    }

    private void Awake()
    {
        muzzle = gameObject.FindChild("Muzzle");
        grip = gameObject.FindChild("Grip");
    }

    private void Start()
    {
        if (animation != null)
        {
            Coroutine.Create(this, CoroutineAnimate());
        }
    }

    private IEnumerator CoroutineAnimate()
    {
        while (true)
        {
            yield return Random.Range(config.animateTimeMin, config.animateTimeMax);
            animation.Play("Idle");
        }
    }

    /// <summary>
    /// Added, in degrees, to the aim angle that GameShoot.FacePosition computes before it rotates
    /// the platform.
    /// </summary>
    public float facing = 0;
    private GameObject muzzle;
    private GameObject grip;

    public class Config
    {
        public float animateTimeMin;
        public float animateTimeMax;
    }
}
