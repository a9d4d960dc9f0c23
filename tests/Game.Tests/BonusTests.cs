using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Level 21: the bonus bar and its bonuses, a farm's produce, and the cheat keys of a cheater's build.
	public class BonusTests
	{
		// From the start to a running level N of a cheater's build: F11 on the map turns the cheats on, so a click opens any level.
		// before, when given, runs once the game is built and before the map opens (to change a copy of the level, say).
		internal static Play Open(int n, out string shown, System.Action before = null)
		{
			var play = new Play("GameModes.showLogo=false", "GameModes.Cheater=true");
			if (before != null) before();
			string button = "click MapController/back/art/locations/page" + (n - 1) / 10 + "/buttons/btn_" + n;
			shown = play.Run(Play.ToMap, "key F11", button, button, "frames 100",
				"call windowBriffing.Ok", "frames 20");
			Assert.Contains("[scene] Level", shown);
			return play;
		}

		[Fact]
		public void ABonusIsClickedOnceTheBarFillsAndActsForItsTime()
		{
			string shown;
			var play = Open(21, out shown);
			string early = play.Run("click iUI/root/bonuses/fill/bonus", "show iUI");
			Assert.Contains("workers: 1/1", early);
			string active = play.Run("frames 40", "click iUI/root/bonuses/fill/bonus", "show iUI");
			Assert.Contains("/iUI/root/bonuses/InfoBonus/txt: One more worker for a while", active);
			Assert.Contains("workers: 2/2", active);
			string over = play.Run("frames 420", "show iUI");
			Assert.Contains("workers: 1/1", over);
			Assert.DoesNotContain("Exception", shown + early + active + over);
		}

		[Fact]
		public void AFarmsDroppedProduceFliesToTheCounterAndDoublesUnderItsBonus()
		{
			string shown;
			var play = Open(21, out shown);
			string first = play.Run("frames 340", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 1", first);
			// The second bonus icon shows its hint; the hint goes once the mouse leaves it for the farm.
			string hint = play.Run("click iUI/root/bonuses/fill/bonus[2]", "show iUI/root/bonuses/InfoBonus",
				"click Level/Buildings/Farm/_colliders/c0", "show iUI/root/bonuses/InfoBonus");
			Assert.Contains("InfoBonus: active\n  /iUI/root/bonuses/InfoBonus/txt: Double production for a while", hint.Replace("\r", ""));
			Assert.Contains("InfoBonus: inactive", hint);
			string doubled = play.Run("frames 200", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 3", doubled);
		}

		[Fact]
		public void TheCheatKeysGiveAndTakeResourcesSpeedUpAndWin()
		{
			string shown;
			var play = Open(21, out shown);
			string keys = play.Run("key F1", "key F1", "key F2", "key LeftShift+F1", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 1", keys);
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 1", keys);
			play.Run("key KeypadPlus");
			Assert.Equal(3f, Time.timeScale);
			string off = play.Run("key F11", "key F1", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 1", off);
			string won = play.Run("key F11", "key LeftControl+F1", "frames 100", "show windowWinner/window");
			Assert.Contains("windowWinner/window: active", won);
		}
	}
}
