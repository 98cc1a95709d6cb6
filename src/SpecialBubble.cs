using UnityEngine;

/// <summary>
/// Marks a chain bubble that GameSpecial has made special (gift, power-up, time or shots), so it
/// isn't picked again.
/// </summary>
public class SpecialBubble : MonoBehaviour {
}
