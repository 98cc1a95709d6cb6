// Stand-in for 2D Toolkit (tk2dUIDragExItem, a draggable list): keeps its drag bounds; there is no dragging.
using UnityEngine;

public class tk2dUIDragExItem : MonoBehaviour
{
	public Vector3 min;
	public Vector3 max;
}
