/*
 * Keeps the first instance as the shared main camera, destroying later duplicates, and points
 * every tk2dCameraAnchor Unity has loaded, including inactive ones, at the main camera.
 */
using UnityEngine;

public class DalrilinCamera : MonoBehaviour
{
    public static DalrilinCamera main = null;
    
    private void Awake()
    {
        if (DalrilinCamera.main == null)
            DalrilinCamera.main = this;
        else
        {
            Destroy(gameObject);
        }

        tk2dCameraAnchor[] anchors = Resources.FindObjectsOfTypeAll<tk2dCameraAnchor>();

        for (int i = 0; i < anchors.Length; i++)
        {
            anchors[i].AnchorCamera = DalrilinCamera.main.camera;
        }
    }
}
