/*
 * Checks how a new profile gets its difficulty: from the windowMode prompt that Play opens, or
 * from the options screen. Once a difficulty is set, Play goes straight to the map without asking.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DifficultyTests
	{
		[Fact]
		public void TheFirstPlayAsksForTheDifficultyAndOkGoesOnToTheMap()
		{
			var play = new Play("GameModes.showLogo=false");
			play.Run(ProfileTests.FirstPlayer);
			// A fresh profile reports -1, meaning no difficulty chosen yet. The normal choice
			// below turns it into 1.
			Assert.Equal(-1, iUI.instance.Difficult);
			string asked = play.Run("call MenuController.btnPlay", "frames 20", "show windowMode/window");
			Assert.Contains("windowMode/window: active", asked);
			Assert.DoesNotContain("[scene] Map", asked);
			string map = play.Run("call windowMode.setNormal true", "call windowMode.Ok", "frames 40", "show windowMode/window");
			Assert.Contains("[scene] Map", map);
			Assert.Contains("windowMode/window: inactive", map);
			Assert.Equal(1, iUI.instance.Difficult);
			Assert.DoesNotContain("Exception", asked + map);
		}

		// Chosen in the options, the difficulty keeps the menu; a change there is kept and saved; Play then asks no more.
		[Fact]
		public void TheDifficultyChosenInTheOptionsIsKeptAndPlayNoLongerAsks()
		{
			var play = new Play("GameModes.showLogo=false");
			play.Run(ProfileTests.FirstPlayer);
			string first = play.Run("call MenuController.btnOptions", "frames 20", "call windowOptions.GameMode", "frames 20",
				"call windowMode.setSetHard true", "call windowMode.Ok", "frames 20", "show windowOptions/window");
			Assert.Contains("windowOptions/window: active", first);
			Assert.DoesNotContain("[scene] Map", first);
			Assert.Equal(2, iUI.instance.Difficult);
			// Choosing hard from the options writes no savegame_ file. The easy choice made next
			// is expected to write exactly one.
			Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "savegame_*"));

			play.Run("call windowOptions.GameMode", "frames 20", "call windowMode.setEasy true", "call windowMode.Ok", "frames 20");
			// Together with the asserts above this gives the values: easy 0, normal 1, hard 2.
			Assert.Equal(0, iUI.instance.Difficult);
			Assert.Single(Directory.GetFiles(Application.persistentDataPath, "savegame_*"));

			string map = play.Run("call windowOptions.Ok", "frames 20", "call MenuController.btnPlay", "frames 40", "show windowMode/window");
			Assert.Contains("[scene] Map", map);
			Assert.Contains("windowMode/window: inactive", map);
		}
	}
}
