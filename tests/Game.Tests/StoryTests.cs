using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Story and teaching on level 1: the illustrated intro and outro pages, the ferry's cutscene with its dialogue, the tutorial.
	public class StoryTests
	{
		const string ToMap = "frames 100|type Alice|call windowNewPlayer.Ok|frames 20|call MenuController.btnPlay|frames 20|call windowMode.setNormal true|call windowMode.Ok|frames 40";
		const string Boat = "click Level/Buildings/boat/_colliders/c0";

		// From the map into the running level 1 (its intro skipped, the briefing closed).
		static string[] IntoLevel = { "click MapController/back/art/buttons/buttons/btn_1", "frames 20", "call IntroController.btnSkip", "frames 80", "call windowBriffing.Ok", "frames 20" };

		// A new run, from config's defaults (intros shown), as another test may have left them changed.
		static Play Start()
		{
			typeof(config).TypeInitializer.Invoke(null, null);
			return new Play("GameModes.showLogo=false");
		}

		static Play Level()
		{
			var play = Start();
			play.Run(ToMap.Split('|'));
			play.Run(IntoLevel);
			return play;
		}

		// Runs frames one by one until the condition holds (at most 100).
		static void Until(Play play, Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++) play.Run("frames 1");
		}

		static float Hud() { return ((RectTransform)iUI.instance.transform.Find("root/upperPanel")).anchoredPosition3D.y; }

		[Fact]
		public void TheIntroPagesTurnBeforeLevelOneAndTheOutroEndsOnTheMainMenu()
		{
			var play = Start();
			play.Run(ToMap.Split('|'));
			string first = play.Run("click MapController/back/art/buttons/buttons/btn_1", "frames 5", "call IntroController.btnNext", "frames 40", "show IntroController/root");
			Assert.Contains("[scene] Intro", first);
			Assert.Contains("IntroController/root/ui/text: Long ago the valley was green.", first);
			Assert.Contains("IntroController/root/el8level1(Clone)/page0: active", play.Run("show IntroController/root/el8level1(Clone)/page0"));
			string second = play.Run("call IntroController.btnNext", "frames 25", "show IntroController/root", "show IntroController/root/el8level1(Clone)/page0");
			Assert.Contains("IntroController/root/ui/text: Then the storm came.", second);
			Assert.Contains("page0: inactive", second);
			string level = play.Run("call IntroController.btnNext", "frames 80");
			Assert.Contains("[scene] Loading", level);
			Assert.Contains("[scene] Level", level);

			// The last level won: the outro's page, then the main menu.
			GameController.instance.LevelName = "el8level50";
			string outro = play.Run("call windowBriffing.Ok", "frames 20", "call windowWinner.Ok", "frames 40", "show IntroController/root");
			Assert.Contains("[scene] Intro", outro);
			Assert.Contains("IntroController/root/ui/text: And so the valley was green again.", outro);
			Assert.Contains("[scene] MainMenu", play.Run("call IntroController.btnSkip", "frames 40"));
			Assert.DoesNotContain("Exception", first + second + level + outro);
		}

		[Fact]
		public void TheFerrysDialogueShowsItsSpeakerLocksInputWhileItOpensNextGoesOnAndSkipEndsIt()
		{
			var play = Level();
			play.Run(Boat);
			Until(play, () => Dialogue.instance.IsShown());
			Assert.Equal("inputLock", clickManager.instance.Lockers[0].name);
			string shown = play.Run("frames 20", "show iUI/root/Dialogue/root", "show iUI/root/Dialogue/root/frame/avatar1/aerin(Clone)");
			Assert.Empty(clickManager.instance.Lockers);
			Assert.Contains("/iUI/root/Dialogue/root/frame/text: The ferry is mended.", shown);
			Assert.Contains("avatar1/aerin(Clone): active", shown);
			string next = play.Run("call Dialogue.Next", "show iUI/root/Dialogue/root");
			Assert.Contains("frame/text: Sail on, and come back before nightfall.", next);
			string skipped = play.Run("call Dialogue.Skip", "frames 15", "show iUI/root/Dialogue/root");
			Assert.Contains("iUI/root/Dialogue/root: inactive", skipped);
			// The cutscene goes on once the dialogue is closed: the ferry sails.
			string sailed = play.Run("frames 60");
			Assert.Equal(8, BuildingsController.instance.GetBuilding("boat", 0).ConnectedPoint.Index);
			Assert.DoesNotContain("Exception", shown + next + skipped + sailed);
		}

		[Fact]
		public void TheFerrysCutsceneSlidesTheHudAwayMovesTheBoatAndCanBeSkipped()
		{
			var play = Level();
			// A task on the ferry's arrival, as a level lists one (level 1's own tasks are left as they are).
			TasksController.instance.Add("boat", "REACHED:8", "Task.el8level1", 0, "", "");
			TasksController.instance.SortHiddenTasks();
			var boat = (UnitComponent)BuildingsController.instance.GetBuilding("boat", 0);
			string started = play.Run(Boat, "frames 80");
			Assert.Contains("unitfinished:Worker:boat(1):7", started);
			Assert.True(CinemaController.instance.IsPlaying && GameController.instance.gamePaused);
			Assert.Equal(55f, Hud());
			Assert.Equal("Idle", boat.unitState);
			Assert.Equal(7, boat.ConnectedPoint.Index);

			string skipped = play.Run("call CinemaController.Skip", "frames 2", "show iUI/root/Dialogue/root", "frames 60", "show iUI");
			Assert.Contains("iUI/root/Dialogue/root: inactive", skipped);
			Assert.False(CinemaController.instance.IsPlaying);
			Assert.Equal(-76f, Hud());
			Assert.Contains("achievement/panel/Desc: Beginner", skipped);
			Assert.Equal(8, boat.ConnectedPoint.Index);
			Assert.True(Enumerable.Range(0, TasksController.instance.GetTasksCount()).Select(TasksController.instance.GetTask).Single(t => t.building == "boat").check);
			Assert.DoesNotContain("Exception", started + skipped);
		}

		[Fact]
		public void TheTutorialHintsOnLevelOneUnlessTheOptionsOrDontShowAgainTurnItOff()
		{
			var off = Start();
			off.Run("frames 100", "type Alice", "call windowNewPlayer.Ok", "frames 20", "call MenuController.btnOptions", "frames 20",
				"call windowOptions.setShowTutorial true", "call windowOptions.Ok", "frames 20");
			off.Run(ToMap.Split('|').Skip(4).ToArray());
			string none = off.Run(IntoLevel);
			bool hinted = false;
			for (int i = 0; i < 40; i++) { off.Run("frames 1"); hinted |= Tutorial.instance.isShown; }
			Assert.False(hinted);
			Assert.Contains("[scene] Level", none);

			var play = Start();
			play.Run(ToMap.Split('|'));
			play.Run(IntoLevel.Take(5).ToArray());
			Until(play, () => Tutorial.instance.isShown);
			string hint = play.Run("show iUI/root/Tutorial/root", "show iUI/root/tutorialArrow(Clone)");
			Assert.Contains("Tutorial/root/window/text: Click the bushes to send a worker for food.", hint);
			Assert.Contains("tutorialArrow(Clone): active", hint);

			// "Don't show again" asks first; its Ok turns the hints off.
			string asked = play.Run("call Tutorial.DontShowAgain", "frames 10", "show windowAreYouTutorial/window");
			Assert.Contains("windowAreYouTutorial/window: active", asked);
			Assert.Equal("windowAreYouTutorial", clickManager.instance.Lockers[0].name);
			play.Run("call windowAreYouTutorial.Ok", "frames 10");
			Assert.True(Tutorial.instance.dontShowAgain && !Tutorial.instance.isShown);
			Assert.Empty(clickManager.instance.Lockers);

			// The tutorial's briefing window shows, holding input until its Ok.
			string brief = play.Run("call windowTutorialBrif.Show", "frames 10", "show windowTutorialBrif/window");
			Assert.Contains("windowTutorialBrif/window: active", brief);
			Assert.Equal("windowTutorialBrif", clickManager.instance.Lockers[0].name);
			play.Run("call windowTutorialBrif.Ok");
			Assert.Empty(clickManager.instance.Lockers);

			// Turned back on in the level's options, the tutorial asks to replay the level.
			string replay = play.Run("key Escape", "frames 20", "call windowInGameMenu.Options", "frames 20", "call windowOptions.setShowTutorial false",
				"call windowOptions.Ok", "frames 20", "show windowReplay/window");
			Assert.Contains("windowReplay/window/content/up/Text: The tutorial is turned on. Replay the level to see it?", replay);
			Assert.DoesNotContain("Exception", none + hint + asked + brief + replay);
		}

		// A counter of the HUD shows its hint in the language's text while the pointer is on it; a click there, over the UI, leaves
		// the tutorial's hint up, where a click on the level passes it.
		[Fact]
		public void ACountersHintShowsWhileThePointerIsOnItAndAClickThereLeavesTheTutorialsHintUp()
		{
			var play = Level();
			Until(play, () => Tutorial.instance.isShown);
			string on = play.Run("hover iUI/root/upperPanel/panel/r1", "show iUI/root/upperPanel/panel/r1/hint");
			Assert.Contains("r1/hint: active", on);
			Assert.Contains("r1/hint/txt: Wood", on);
			string clicked = play.Run("click iUI/root/upperPanel/panel/r1", "frames 5");
			Assert.True(Tutorial.instance.isShown);
			string off = play.Run("hover", "show iUI/root/upperPanel/panel/r1/hint");
			Assert.Contains("r1/hint: inactive", off);
			play.Run("click Level/Background", "frames 5");
			Assert.False(Tutorial.instance.isShown);
			Assert.DoesNotContain("Exception", on + clicked + off);
		}

		static string Hint()
		{
			return Tutorial.instance.isShown ? iUI.instance.transform.Find("root/Tutorial/root/window/text").GetComponent<UnityEngine.UI.Text>().text : "";
		}

		// Each of level 1's hints stays up until its step is done: the bushes, the food counter (for its four seconds), the road
		// block, the altar behind it, the bridge.
		[Fact]
		public void EachHintOfLevelOneShowsUntilItsStepIsDone()
		{
			var play = Start();
			play.Run(ToMap.Split('|'));
			string run = play.Run(IntoLevel, "frames 60");
			Assert.Equal("Click the bushes to send a worker for food.", Hint());
			// Once the first bush is gone, the same path names the other one.
			run += play.Run("click Level/Buildings/FOOD/_colliders/c0", "frames 150", "click Level/Buildings/FOOD/_colliders/c0");
			Until(play, () => Hint() != "");
			Assert.Equal("The food is counted at the top of the screen.", Hint());
			Until(play, () => Hint() != "The food is counted at the top of the screen.");
			run += play.Run("frames 60");
			Assert.Equal("A log blocks the road. Send a worker to clear it.", Hint());
			run += play.Run("click Level/Buildings/woodblock/_colliders/c0", "frames 200");
			Assert.Equal("The road is clear. Now gather the wood behind it.", Hint());
			run += play.Run("click Level/Buildings/ResGen/_colliders/c0", "frames 200");
			Assert.Equal("The altar's wood grows back. Use it to mend the bridge.", Hint());
			run += play.Run("click Level/Buildings/l1_bridge/_colliders/c0", "frames 200");
			Assert.Equal("", Hint());
			Assert.Equal(1, BuildingsController.instance.GetBuilding("l1_bridge", 0).Level);
			Assert.DoesNotContain("building \"", run);
			Assert.DoesNotContain("Exception", run);
		}

		// Past level 1, once it is won: level 2 opens on the water tower's hint, a worker sent there passes it, and the mended
		// tower brings the flowers' hint.
		[Fact]
		public void ALevelTwoHintShowsUntilItsStepIsDoneAndTheNextFollows()
		{
			var play = Start();
			play.Run(ToMap.Split('|'));
			string button = "click MapController/back/art/buttons/buttons/btn_2";
			string run = play.Run("call MapController.UpdateInfo el8level1 3 100", "frames 5", button, "frames 5", button, "frames 20",
				"call IntroController.btnSkip", "frames 80", "call windowBriffing.Ok", "frames 40");
			Assert.Equal("The water tower is broken. Send a worker to mend it.", Hint());
			run += play.Run("click Level/Buildings/waterTower/_colliders/c0", "frames 2");
			Assert.Equal("", Hint());
			run += play.Run("frames 100");
			Assert.Equal(1, BuildingsController.instance.GetBuilding("waterTower", 0).Level);
			Assert.Equal("The flowers have water again. Pick the red, green and blue ones for their paint.", Hint());
			Assert.DoesNotContain("building \"", run);
			Assert.DoesNotContain("Exception", run);
		}
	}
}
