using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The scene's edition and debug switches, set in the inspector. The defaults are the full game,
/// without cheats.
/// </summary>
[Serializable]
public class GameModes : MonoBehaviour
{
	[NonSerialized]
	public static GameModes instance;
	public bool showLogo = true;
	public bool showVideo = true;
	// Collector's edition content.
	public bool CE = true;
	// The survey build: the map stops at the survey screen.
	public bool Survey = false;
	public bool MoreGames = true;
	// Cheat keys are available; CheaterOn is set while they are switched on.
	public bool Cheater = false;
	public bool CheaterOn = false;
	// A released build: no level editor, and PlayerPrefs are cleared.
	public bool EditorDisabled = true;
	public bool ScrollLock = false;
	public bool DontUsePause = false;

	public virtual void Awake()
	{
		instance = this;
	}

	public static void Log(string s)
	{
		Debug.Log(s);
	}

	// Messages for the developers only: a released build stays quiet.
	public static void LogDev(string s)
	{
		if (instance == null || !instance.EditorDisabled) Debug.Log(s);
	}

	[DllImport("winmm.dll")]
	static extern uint waveOutGetNumDevs();

	// The number of sound output devices of this machine.
	public static int SoundDevicesCount()
	{
		try
		{
			if (Environment.OSVersion.Platform != PlatformID.Unix) return (int)waveOutGetNumDevs();
			string cards = "/proc/asound/cards";
			if (!File.Exists(cards)) return 0;
			int n = 0;
			foreach (string line in File.ReadAllLines(cards)) if (line.Length > 1 && char.IsDigit(line.TrimStart()[0])) n++;
			return n;
		}
		catch (Exception)
		{
			return 0;
		}
	}
}
