/*
 * Treats the positions of its first two children as a line segment. Each physics step, any enabled
 * shot bubble within 0.3 of the segment is removed with a poof effect, and any water object within
 * 0.15 is removed with a splash. A poof from a shot named with "#" uses that shot's colour and
 * resets the chain to zero; any other shot poofs with colour 0.
 */
using UnityEngine;

public class Fence : MonoBehaviour
{
    private Vector3 pointA;
    private Vector3 pointB;

    private void Awake()
    {
        // The positions are read once here, so moving the children after Awake does not move the
        // segment used for hits.
        pointA = transform.GetChild(0).position;
        pointB = transform.GetChild(1).position;
    }

    private void Update()
    {
        Debug.DrawLine(pointA, pointB, Color.red);
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < ShotBubble.all.Count; i++)
        {
            ShotBubble shot = ShotBubble.all[i];
            // Disabled shots are skipped, such as one that GameShoot has loaded but not yet fired.
            if (!shot.enabled) continue;
            if (MathExt.Line2CircleIntersect(pointA, pointB, shot.transform.position, 0.3f))
            {
                if (shot.name.StartsWith("#"))
                {
                    // A shot named "#2" gives id 2, which indexes PathwayBubble.colors.
                    int id = int.Parse(shot.name.TrimStart(new char[] { '#' }));
                    GameFX.Poof(shot.transform.position, PathwayBubble.colors[id]);
                    Game.Chain = 0;
                }
                else
                {
                    GameFX.Poof(shot.transform.position, PathwayBubble.colors[0]);
                    
                }

                Destroy(shot.gameObject);
            }
        }

        for (int i = 0; i < Water.all.Count; i++)
        {
            Water splash = Water.all[i];
            float radius = 0.15f;
            if (MathExt.Line2CircleIntersect(pointA, pointB, splash.transform.position, radius))
            {
                GameFX.WaterSplash(splash.transform.position);
                Destroy(splash.gameObject);
            }
        }
    }
}
