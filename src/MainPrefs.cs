/*
 * Stores two persistent flags in one static instance, and each static setter marks the instance
 * Dirty before writing the value.
 */
using UnityEngine;

public class MainPrefs : IPrefs
{
	public bool			version_2_0_0;
	
	public bool			hasPlayedBefore;
	
	private static MainPrefs	instance = new MainPrefs();
	public static MainPrefs	Instance
	{
		get { return instance; }
	}
	
	public static bool Version_2_0_0
	{
		get { return instance.version_2_0_0; }
		set { instance.Dirty = true; instance.version_2_0_0 = value; }
	}
	
	public static bool HasPlayedBefore
	{
		get { return instance.hasPlayedBefore; }
		set { instance.Dirty = true; instance.hasPlayedBefore = value; }
	}
}
