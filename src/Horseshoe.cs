/*
 * Holds a static table of five colour values. Nothing in this file indexes it.
 */
using UnityEngine;

public class Horseshoe
{
    public static Color[] colors = new Color[]
    {
        new Color32(0x28, 0x9a, 0xff, 0xff),
        new Color32(0x3d, 0xff, 0x28, 0xff),
        new Color32(0xff, 0x2c, 0x28, 0xff),
        new Color32(0xff, 0xed, 0x28, 0xff),
        new Color32(0xe9, 0x28, 0xff, 0xff),
    };
}
