/*
 * Boots the game twice with the same saved data. The first run shows the logo, reaches the main
 * menu with the new-player window open, and shows a typed name on the profile button.
 */
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void BootReachesTheMainMenuAndTheFirstProfileIsKept()
		{
			var play = new Play();
			string boot = play.Run("frames 100", "show windowNewPlayer/window");
			Assert.Contains("[scene] Logo", boot);
			Assert.Contains("[scene] MainMenu", boot);
			Assert.Contains("windowNewPlayer/window: active", boot);
			Assert.DoesNotContain("Exception", boot);

			string named = play.Run("type Alice", "call windowNewPlayer.Ok", "frames 20", "show MenuController");
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Alice", named);

			// The second Play is made with false. It must find that profile, so the name window
			// stays closed and Alice is still shown.
			var again = new Play(false);
			string second = again.Run("frames 100", "show windowNewPlayer/window", "show MenuController");
			Assert.Contains("windowNewPlayer/window: inactive", second);
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Alice", second);
		}
	}
}
