/*
 * Process-wide settings kept in static fields. The static constructor sets the defaults: sound 75,
 * music 60, voice 75, full screen and intro on. The cursor and cheat flags start false.
 */
using System;

public static class config
{
	[NonSerialized]
	public static bool CustomCursor;

	[NonSerialized]
	public static bool cheater;

	[NonSerialized]
	public static bool cheatmode;

	[NonSerialized]
	public static int volSnd;

	[NonSerialized]
	public static int volMuz;

	[NonSerialized]
	public static int volVoi;

	[NonSerialized]
	public static bool FullScreen;

	[NonSerialized]
	public static bool showIntro;

	[Serializable]
	public enum graficPackType
	{
		lowRes = 0,
		hiRes = 1
	}

	[Serializable]
	public enum platformType
	{
		WindowsEditor = 0,
		Windows = 1,
		Mac = 2,
		iPad = 3,
		iPhone = 4,
		Android = 5
	}

	static config()
	{
		volSnd = 75;
		volMuz = 60;
		volVoi = 75;
		FullScreen = true;
		showIntro = true;
	}
}
