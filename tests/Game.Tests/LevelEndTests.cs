using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The end of level 1: its tasks, its timer and stars, the win and the loss, the score kept, the records table, the in-game menu.
	public class LevelEndTests
	{
		const string Stars = "show windowWinner/window/content/up/Stars/0";

		static string Click(string building) { return "click Level/Buildings/" + building + "/_colliders/c0"; }
		static Task TaskLine(int n) { return TasksController.instance.GetTask(n); }
		static bool Playing(string sound) { return SoundManager.instance.IsPlaying(sound) > 0; }
		// The number a line of the win window's tally shows.
		static int Shown(string output, string line) { return int.Parse(Regex.Match(output, "/up/" + line + "/#0: (\\d+)").Groups[1].Value); }
		// Runs frames until the game reaches a state, so what sounds at that moment can be heard.
		static void Until(Play play, Func<bool> reached) { for (int i = 0; i < 3000 && !reached(); i++) play.program.Frames(1); }
		static bool Star(int n) { return iUI.instance.transform.Find("root/upperPanel/panel/panelsArt/time/stars/star" + n).gameObject.activeSelf; }
		static float Time { get { return TimerController.instance.TimeCurrent; } }

		// Level 1's jobs in order: the farm repaired, food, the road block and the tree behind it, the farm upgraded, a house built.
		static readonly string[] Jobs = { Click("Farm"), "frames 100", Click("FOOD"), "frames 100", Click("woodblock"), "frames 200", Click("restree"),
			"frames 200", Click("Farm"), "frames 150", Click("BuildingPlace"), "click iUI/root/UIPanel/btn0", "frames 300", "show windowWinner/window" };
		internal static Play Win(out string won)
		{
			string shown;
			var play = LevelTests.Level(out shown);
			won = play.Run(Jobs);
			return play;
		}

		[Fact]
		public void TheLevelIsWonByDoingItsTasks()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			Assert.Contains("/tasksBar/tasks/prefabTask(Clone): Repair and upgrade the farm", shown);
			Assert.Contains("/tasksBar/tasks/prefabTask(Clone): Build a house (1)", shown);
			Assert.False(TaskLine(2).go.activeSelf);

			play.Run(Click("Farm"), "frames 100", Click("FOOD"), "frames 100", Click("woodblock"), "frames 200");
			Assert.True(TaskLine(2).go.activeSelf);
			Assert.Equal("Cut the tree behind the block", TaskLine(2).description);
			play.Run(Click("restree"));
			Until(play, () => TaskLine(2).check);
			Assert.True(TaskLine(2).check && TaskLine(2).go.transform.Find("stroke").gameObject.activeSelf && Playing("taskfinished"));
			Assert.Equal(WindowState.closed, windowWinner.instance.windowState);

			string built = play.Run(Click("Farm"), "frames 150", Click("BuildingPlace"), "click iUI/root/UIPanel/btn0", "frames 300",
				"show iUI/root/upperPanel/panel/tasksBar", "show windowWinner/window", Stars + "3", "call UIAnimEvents.StarFlyEnd3", "frames 20");
			Assert.Contains("prefabTask(Clone): Build a house\n", built);
			Assert.Contains("windowWinner/window: active", built);
			Assert.Contains("/Stars/03: active", built);
			Assert.Equal(700, Shown(built, "TotalScores"));
			Assert.Equal(Shown(built, "TotalScores") + Shown(built, "TotalRes") + Shown(built, "TotalTime"), Shown(built, "Total"));
			Assert.Equal(-25, GameObject.Find("windowWinner/window/content").transform.localPosition.y);
			Assert.DoesNotContain("Exception", built);
		}

		// Normal gives level 1 two minutes: a star is lost at 65% and at 83% of them, the hurry-up sounds 10 s before the end, then
		// the lose window opens; its replay starts the level again.
		[Fact]
		public void TheLevelIsLostWhenTheTimeRunsOut()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			Assert.Equal(120, TimerController.instance.TimeLimit);
			Assert.True(Star(0) && Star(1) && Star(2));
			Until(play, () => !Star(2));
			Assert.InRange(Time, 78, 78.1f);
			Assert.True(Star(1) && Playing("loststar"));
			Until(play, () => !Star(1));
			Assert.InRange(Time, 99.6f, 99.7f);
			Until(play, () => Playing("hurryup"));
			Assert.InRange(Time, 110, 110.1f);
			Until(play, () => windowLooser.instance.windowState == WindowState.opened);
			Assert.True(GameController.instance.gameEnd && Playing("loser") && !Star(0));
			Assert.Contains("windowLooser/window: active", play.Run("show windowLooser/window"));

			string replay = play.Run("call windowLooser.Restart", "frames 100", "call windowBriffing.Ok", "frames 20", "show windowLooser/window");
			Assert.Contains("[scene] Level", replay);
			Assert.Contains("windowLooser/window: inactive", replay);
			Assert.InRange(Time, 0.5f, 1.5f);
			Assert.Empty(clickManager.instance.Lockers);
			Assert.Equal("Repair and upgrade the farm", TaskLine(0).description);
		}

		// Continued after the time ran out, the level goes on untimed; its win gives no stars and no time row, yet keeps the
		// score and opens the next level.
		[Fact]
		public void ALevelContinuedAfterTheTimeRanOutIsWonWithoutStars()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			Until(play, () => windowLooser.instance.windowState == WindowState.opened);
			play.Run("call windowLooser.ContinueGame", "frames 100");
			Assert.False(GameController.instance.gameEnd);
			string won = play.Run(Jobs) + play.Run(Stars + "1");
			Assert.Equal(1, Time);
			Assert.Contains("/Stars/01: inactive", won);
			Assert.DoesNotContain("TotalTime", won);
			Assert.Equal(Shown(won, "TotalScores") + Shown(won, "TotalRes"), Shown(won, "Total"));
			var levels = MapController.instance.Locations;
			Assert.Equal(new[] { 0, -1 }, new[] { levels[0].stars, levels[1].stars });
			Assert.Equal(Shown(won, "Total"), levels[0].score);
			Assert.False(levels[1].locked);
		}

		// Back on the map after the win: level 1 has its stars, scores.txt in the profile folder the score, and level 2 opens.
		[Fact]
		public void TheNextLevelIsOpenOnTheMapAfterTheWin()
		{
			string won;
			var play = Win(out won);
			string map = play.Run("call windowWinner.Ok", "frames 60", "show MapController");
			Assert.Contains("[scene] Map", map);
			Assert.Contains("/MapController/back/ui/stars/txt: 3/180", map);
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/" + LevelSerializer.companyName + "/" + LevelSerializer.productName;
			Assert.Equal(new[] { "Alice:" + Shown(won, "Total") }, File.ReadAllLines(folder + "/scores.txt"));

			string next = play.Run("click MapController/back/art/buttons/buttons/btn_2", "frames 5", "click MapController/back/art/buttons/buttons/btn_2", "frames 20",
				"call IntroController.btnSkip", "frames 80", "show windowBriffing/window", "call windowBriffing.Ok", "frames 20", "show iUI/root/upperPanel/panel/tasksBar");
			Assert.Equal("el8level2", GameController.instance.LevelName);
			Assert.Contains("[scene] Level", next);
			Assert.Contains("Name: The river crossing", next);
			Assert.Contains("prefabTask(Clone): Clear the road", next);
		}

		// The win's replay starts the level again, and the records table of its in-game menu lists the score the win added.
		[Fact]
		public void TheRecordsTableShowsTheScore()
		{
			string won;
			var play = Win(out won);
			string replay = play.Run("call windowWinner.Restart", "frames 100", "call windowBriffing.Ok", "frames 20", "show iUI/root/upperPanel/panel/tasksBar");
			Assert.Contains("[scene] Loading", replay);
			Assert.Contains("prefabTask(Clone): Build a house (1)", replay);
			string records = play.Run("key Escape", "frames 20", "call windowInGameMenu.Records", "frames 20", "show windowTableOfRecords/window");
			Assert.Contains("/UserList/userScore(Clone)/name: Alice", records);
			Assert.Contains("/UserList/userScore(Clone)/score: " + Shown(won, "Total"), records);
		}

		// The in-game menu (Escape) pauses the level; resume, options, briefing and records open over it and close back to it.
		[Fact]
		public void TheInGameMenuOpensItsWindowsAndResumes()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			string menu = play.Run("key Escape", "frames 20", "show windowInGameMenu/window");
			Assert.Contains("windowInGameMenu/window: active", menu);
			float paused = Time;
			string windows = play.Run("frames 40", "call windowInGameMenu.Options", "frames 20", "show windowOptions/window", "call windowOptions.Cancel", "frames 20",
				"call windowInGameMenu.brif", "frames 20", "show windowBriffing/window", "call windowBriffing.Ok", "frames 20",
				"call windowInGameMenu.Records", "frames 20", "show windowTableOfRecords/window", "call windowTableOfRecords.Close", "frames 20", "show windowInGameMenu/window");
			Assert.Equal(paused, Time);
			Assert.Contains("windowOptions/window: active", windows);
			Assert.Contains("windowBriffing/window/content/up/Name: The first village", windows);
			Assert.Contains("windowTableOfRecords/window: active", windows);
			Assert.Contains("windowInGameMenu/window: active", windows);
			string resumed = play.Run("call windowInGameMenu.Resume", "frames 40", "show windowInGameMenu/window");
			Assert.Contains("windowInGameMenu/window: inactive", resumed);
			Assert.True(Time > paused);
		}

		// The menu's difficulty asks to replay (windowReplay), which starts the level on the new one; replay, map and exit too.
		[Fact]
		public void TheInGameMenuReplaysAndLeavesTheLevel()
		{
			string shown;
			var play = LevelTests.Level(out shown);
			string ask = play.Run("key Escape", "frames 20", "call windowInGameMenu.GameMode", "frames 20", "call windowMode.setSetHard true", "call windowMode.Ok",
				"frames 20", "show windowReplay/window");
			Assert.Contains("/windowReplay/window/content/up/Text: Replay the level?", ask);
			string hard = play.Run("call windowReplay.Ok", "frames 100", "call windowBriffing.Ok", "frames 20", "show windowInGameMenu/window", "show windowMode/window");
			Assert.Contains("[scene] Level", hard);
			Assert.Contains("windowInGameMenu/window: inactive", hard);
			Assert.Contains("windowMode/window: inactive", hard);
			Assert.Equal(60, TimerController.instance.TimeLimit);

			string replay = play.Run("frames 100", "key Escape", "frames 20", "call windowInGameMenu.Replay", "frames 100", "call windowBriffing.Ok", "frames 20");
			Assert.Contains("[scene] Loading", replay);
			Assert.InRange(Time, 0.5f, 1.5f);
			Assert.Contains("[scene] Map", play.Run("key Escape", "frames 20", "call windowInGameMenu.Map", "frames 60"));
			play.Run("click MapController/back/art/buttons/buttons/btn_1", "frames 5", "click MapController/back/art/buttons/buttons/btn_1", "frames 20",
				"call IntroController.btnSkip", "frames 80", "call windowBriffing.Ok", "frames 20");
			Assert.Contains("[scene] MainMenu", play.Run("key Escape", "frames 20", "call windowInGameMenu.Exit", "frames 60"));
		}
	}
}
