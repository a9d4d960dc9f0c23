using UnityEngine;

/// <summary>
/// The time that still runs while the game is paused (Time.timeScale 0): fades and menus use it.
/// </summary>
public static class Time2
{
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	public static float realtimeSinceStartup
	{
		get { return Time.realtimeSinceStartup; }
	}
}
