// Stand-in for the desktop wallpaper helper: this machine has no desktop, so it keeps the image it is given
// and its style, and logs them.
public static class Wallpaper
{
	public enum Style { Fill }

	public static string current;
	public static Style currentStyle;

	public static void Set(string path, Style style)
	{
		current = path;
		currentStyle = style;
		UnityEngine.Debug.Log("Wallpaper set: " + path + " (" + style + ")");
	}
}
