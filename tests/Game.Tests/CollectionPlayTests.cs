using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The full edition in play: achievements counted by playing, the hidden objects of a level, the bonus levels
	// after level 50, the extras opened from a level.
	public class CollectionPlayTests
	{
		static string Click(string building) { return "click Level/Buildings/" + building + "/_colliders/c0"; }
		static int Value(string name) { return Achievements.instance.GetAchievmentElements().Single(a => a.name == name).value; }

		// A level N opened on the map as a win of N-1 would, started, its briefing closed.
		static Play Level(int n, string button)
		{
			var play = MenuScreensTests.Menu();
			play.Run("call MenuController.btnPlay", "frames 20", "call windowMode.setNormal true", "call windowMode.Ok", "frames 40",
				"call MapController.UpdateInfo el8level" + (n - 1) + " 3 100", "frames 60", "click " + button, "frames 100",
				"call windowBriffing.Ok", "frames 20");
			return play;
		}

		[Fact]
		public void AchievementsCountWhatLevelOneDoesAndTheManagersPopupWaitsFifteenSecondsAfterTheLastClick()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			play.Run(Click("Farm"), "frames 100", Click("FOOD"), "frames 100");
			Assert.Equal(1, Value("ach_Repairer"));
			Assert.Equal(3, Value("ach_Farmer"));
			// Five seconds have passed since the last click; a click starts the count again.
			Assert.DoesNotContain("Desc: Manager", play.Run(Click("woodblock"), "frames 260", "show iUI"));
			Assert.Contains("/iUI/root/achievement/panel/Desc: Manager", play.Run("frames 60", "show iUI"));
			Assert.Equal(4, Value("ach_Lumberjack"));

			play.Run(Click("restree"), "frames 200", Click("Farm"), "frames 150", Click("BuildingPlace"), "click iUI/root/UIPanel/btn0", "frames 300",
				"call UIAnimEvents.StarFlyEnd3", "frames 20", "call windowWinner.Ok", "frames 60");
			Assert.Equal(1, Value("ach_Improver"));
			// The win starts the run of levels won in a row.
			Assert.Equal(new[] { 1 }, Achievements.instance.fanat);
		}

		[Fact]
		public void TheHiddenObjectsAndTheChestOfALevelAreFoundCountedAndGoneWhenItIsPlayedAgain()
		{
			const string button = "MapController/back/art/buttons/buttons/btn_7";
			var play = Level(7, button);
			string found = play.Run(Click("CEMorph"), Click("CEGolem"), Click("CEBook"), "click Level/Buildings/Gold/_skins/chest/_colliders/c0",
				"frames 200", "show iUI/root/ceItems", "click Level/Buildings/woodblock/_colliders/c0", "frames 300",
				"call UIAnimEvents.StarFlyEnd3", "frames 20", "call windowWinner.Ok", "frames 60");
			Assert.Contains("Header/Desc: Morphs found: 1/60", found);
			Assert.Contains("Header/Desc: Gears found: 1/60", found);
			Assert.Contains("Header/Desc: Stones found: 1/60", found);
			Assert.Equal(new Vector2(7, 6), CEController.instance.Gold.Single());
			Assert.DoesNotContain("Exception", found);

			string room = play.Run("call MapController.btnMenu", "frames 40", "call MenuController.btnShop", "frames 40", "show ShopController");
			Assert.Contains("count1: <b>Stones collected: <color=yellow>1</color>/<color=orange>60</color></b>", room);
			Assert.Contains("count2: <b>Gears collected: <color=yellow>1</color>/<color=orange>60</color></b>", room);
			string extras = play.Run("call ShopController.btnBack", "frames 40", "call MenuController.btnCE", "frames 10",
				"call windowExtras.btnSelect windowExtras/window/content/up/buttons/ui/morph", "show windowExtras", "call windowExtras.Ok", "frames 10");
			Assert.Contains("count: <b>Collected: 1/60</b>", extras);

			play.Run("call MenuController.btnPlay", "frames 40", "click " + button, "click " + button, "frames 100");
			foreach (var name in new[] { "CEMorph", "CEGolem", "CEBook", "Gold" })
				Assert.False(BuildingsController.instance.GetBuilding(name, 0).gameObject.activeSelf);
		}

		[Fact]
		public void WinningLevelFiftyOpensTheBonusContentAndTheFirstBonusLevel()
		{
			var play = Level(50, "MapController/back/art/locations/page4/buttons/btn_50");
			const string bonus = "click MapController/back/art/locations/page5/buttons/btn_51";
			string won = play.Run("click Level/Buildings/woodblock/_colliders/c0", "frames 300", "call UIAnimEvents.StarFlyEnd3", "frames 20",
				"call windowWinner.Ok", "frames 40", "call IntroController.btnSkip", "frames 80", "call MenuController.btnPlayCE", "frames 60", bonus, "show MapController");
			Assert.Contains("[scene] Map", won);
			Assert.True(MapController.instance.unlockBonusContent);
			// The bonus level's tooltip: its number on the bonus page, its own scores; the map's captions.
			Assert.Contains("Play level 1\nScore: 0\nDevelopers' score: 10810", won.Replace("\r", ""));
			Assert.Contains("Caption/CaptionOut: Levels 1-10", won);
			Assert.DoesNotContain("BAD KEY", won);
			// Its intro: one page with its caption, and Next goes on to the level.
			string intro = play.Run(bonus, "frames 40", "show IntroController/root");
			Assert.Contains("IntroController/root/ui/text: Beyond the valley, new lands wait.", intro);
			Assert.Contains("el8level51(Clone)/page0: active", play.Run("show IntroController/root/el8level51(Clone)/page0"));
			string level = play.Run("call IntroController.btnNext", "frames 80", "show iUI/root/upperPanel");
			Assert.Contains("[scene] Level", level);
			Assert.Contains("levelName: Level 51", level);
		}

		// A level that fills a gap in the campaign: its briefing and guide read its texts, and its win opens the next level.
		[Fact]
		public void WinningLevelTwentyOpensLevelTwentyOne()
		{
			var play = Level(20, "MapController/back/art/locations/page1/buttons/btn_20");
			string guide = play.Run("call iUI.ShowCE", "frames 10", "show windowExtras", "call windowExtras.Ok", "frames 10");
			Assert.Contains("guide/content/txt: Level 20: clear the road.", guide);
			string next = play.Run("click Level/Buildings/woodblock/_colliders/c0", "frames 300", "call windowWinner.Ok", "frames 60",
				"click MapController/back/art/locations/page2/buttons/btn_21", "frames 100", "show windowBriffing/window");
			Assert.Contains("Name: The bonus village", next);
			Assert.DoesNotContain("BAD KEY", guide + next);
		}

		// The win of the last bonus level plays the ending, one page with its caption; Skip leaves to the main menu.
		[Fact]
		public void WinningLevelSixtyPlaysTheEndingAndSkipLeavesToTheMainMenu()
		{
			var play = Level(60, "MapController/back/art/locations/page5/buttons/btn_60");
			string ending = play.Run("click Level/Buildings/woodblock/_colliders/c0", "frames 300", "call windowWinner.Ok", "frames 40",
				"show IntroController/root", "show IntroController/root/OutroCE(Clone)/page0");
			Assert.Contains("IntroController/root/ui/text: And the new lands became a home.", ending);
			Assert.Contains("OutroCE(Clone)/page0: active", ending);
			Assert.Contains("[scene] MainMenu", play.Run("call IntroController.btnSkip", "frames 80"));
		}

		[Fact]
		public void TheExtrasOpenedInALevelShowItsGuideAndBackResumesTheLevel()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			string guide = play.Run("call iUI.ShowCE", "frames 10", "show windowExtras");
			// The guide's list stands in place of the tabs.
			Assert.True(windowExtras.instance.transform.Find("window/content/up/buttons/guideButtons").gameObject.activeSelf);
			Assert.Contains("guide/content/txt: Level 1: send workers to the farm first, then clear the road.", guide);
			Assert.Equal(Color.yellow, windowExtras.instance.transform.Find("window/content/up/buttons/guideButtons/1/txt").GetComponent<Text>().color);
			Assert.Equal(0, SoundManager.instance.IsPlaying("forest"));
			Assert.Contains("windowExtras/window: inactive", play.Run("call windowExtras.Back", "frames 60", "show windowExtras/window"));
			Assert.True(SoundManager.instance.IsPlaying("forest") > 0);
		}
	}
}
