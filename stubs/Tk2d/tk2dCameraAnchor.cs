// Stand-in for 2D Toolkit (tk2dCameraAnchor): keeps the camera it is anchored to.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
}
