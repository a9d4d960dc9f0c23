using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class ProgressSaveTests
	{
		// Alice chooses her difficulty, wins level 1 with 3 stars and 5000 points (what windowWinner records on the
		// map), picks up a coin and counts an achievement, then returns to the map, which saves the profile.
		static Play WinLevelOne()
		{
			var play = new Play("GameModes.showLogo=false", "GameController.LevelName=el8level1");
			string started = play.Run(Play.ToMap);
			Assert.Contains("[scene] Map", started);
			play.Run("call MapController.UpdateInfo el8level1 3 5000", "call CEController.PickupGold 2",
				"call Achievements.AchievementsInc ach_Lumberjack 7", "call windowWinner.Ok", "frames 60");
			return play;
		}

		static int Lumberjack() { return Achievements.instance.GetAchievmentElements().First(a => a.name == "ach_Lumberjack").value; }

		// Starts again on the same profile folder and presses Play, which opens the map, or first asks a fresh profile for its difficulty.
		static string PressPlay(Play play) { return play.Run("frames 100", "call MenuController.btnPlay", "frames 60", "show iUI", "show windowMode/window", "show MapController"); }

		[Fact]
		public void AWonLevelIsStillOpenWithItsStarsAndScoreAfterARestart()
		{
			WinLevelOne();
			int counted = Lumberjack();
			Assert.NotEqual(0, counted);

			string map = PressPlay(new Play(false, "GameModes.showLogo=false"));
			Assert.Contains("[scene] Map", map);
			Assert.Contains("/MapController/back/ui/stars/txt: 3/180", map);
			Assert.DoesNotContain("LevelSerializer", map);
			var levels = MapController.instance.Locations;
			Assert.Equal(new[] { 3, -1 }, new[] { levels[0].stars, levels[1].stars });
			Assert.Equal(5000, levels[0].score);
			Assert.Equal(new[] { false, false, true }, levels.Take(3).Select(l => l.locked));
			Assert.Equal(new[] { new UnityEngine.Vector2(1, 2) }, CEController.instance.Gold);
			Assert.Equal(counted, Lumberjack());
		}

		// Level 1 won in play (its jobs done), back to the map, then a new start: its stars and score are there and level 2 is open.
		[Fact]
		public void ALevelWonInPlayIsKeptAfterARestart()
		{
			string won;
			LevelEndTests.Win(out won).Run("call windowWinner.Ok", "frames 60");
			int score = MapController.instance.Locations[0].score;
			Assert.NotEqual(0, score);

			string map = PressPlay(new Play(false, "GameModes.showLogo=false"));
			Assert.Contains("/MapController/back/ui/stars/txt: 3/180", map);
			Assert.Equal(score, MapController.instance.Locations[0].score);
			Assert.False(MapController.instance.Locations[1].locked);
		}

		[Fact]
		public void ADamagedSaveGivesTheNoticeAndAFreshProfileThatIsSavedOverIt()
		{
			WinLevelOne();
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/" + LevelSerializer.companyName + "/" + LevelSerializer.productName;
			string save = Directory.GetFiles(folder, "savegame_*").Single();
			byte[] bytes = File.ReadAllBytes(save);
			bytes[bytes.Length / 2] ^= 0xFF;
			File.WriteAllBytes(save, bytes);

			string damaged = PressPlay(new Play(false, "GameModes.showLogo=false"));
			Assert.Contains("notification/txt: The saved game is damaged. A new game is started.", damaged);
			Assert.Contains("windowMode/window: active", damaged);
			Assert.True(MapController.instance.Locations[1].locked);
			Assert.Empty(CEController.instance.Gold);

			string next = PressPlay(new Play(false, "GameModes.showLogo=false"));
			Assert.DoesNotContain("damaged", next);
			Assert.DoesNotContain("LevelSerializer", next);
			Assert.Contains("windowMode/window: active", next);
		}
	}
}
