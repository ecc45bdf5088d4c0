/*
 * Holds tunable durations and throw limits for the time attack and arcade modes, plus the scene
 * list.
 */
using UnityEngine;

public class GameSettings : ScriptableObject 
{
	[Header ("Settings for Time Attack Mode")]
	[Range (1, 600)]
	public int shootDuration;

	[Header ("Settings for Arcade Mode")]
	[Range (1, 10)]
	public int maxThrows;

	[Range (1, 600)]
	public int arcadeDuration;

	[Space (16)]
	[Header ("Scene preview files and name")]
	public SceneInfo[] scenes;
}
