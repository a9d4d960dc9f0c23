/*
 * Drives the main menu's side screens through Play's text commands, then checks the printed "show"
 * lines, the log and the state of the game objects. Menu gives each test a new profile folder and
 * a game already at the main menu. The floor-plan test feeds the tiles found by Solution, a
 * breadth-first search over the board, to Path-built click commands, so the host plays the clicks
 * that the search found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The menu's other screens: more games, the survey, the mini-games, help, info and quit.
	public class MenuScreensTests
	{
		// The game at the main menu, with a first profile made.
		internal static Play Menu(params string[] settings)
		{
			// Logo and video are switched off so the first frames reach the new-player window; a
			// test's own settings are appended after them, such as the survey edition.
			var play = new Play(new[] { "GameModes.showLogo=false", "GameModes.showVideo=false" }.Concat(settings).ToArray());
			play.Run("frames 40", "type Alice", "call windowNewPlayer.Ok", "frames 20");
			return play;
		}

		/// <summary>
		/// The map's first mini-game button; each test clicks it twice in a row before waiting for
		/// the mini-game scene.
		/// </summary>
		const string MiniGame1 = "click MapController/back/art/ScrollView/content/buttonsMG/btn_1";

		[Fact]
		public void MoreGamesOpensAGamesPageAndGoesBack()
		{
			var play = Menu();
			Assert.Contains("MoreGamesController/root: active", play.Run("call MenuController.btnMoreGames", "frames 10", "show MoreGamesController/root"));
			string ok = play.Run("call MoreGamesController.GameClick MoreGamesController/root/game2", "frames 10", "show windowMoreGames/window",
				"call windowMoreGames.Ok", "frames 10", "show windowMoreGames/window");
			Assert.Contains("windowMoreGames/window: active", ok);
			Assert.Contains("OpenURL https://example.com/games/2", ok);
			// Lines may end in "\r\n", so removing "\r" lets the test check that the last "show"
			// line reports the window inactive after Ok.
			Assert.EndsWith("windowMoreGames/window: inactive\n", ok.Replace("\r", ""));
			Assert.Contains("MoreGamesController/root: inactive", play.Run("call MoreGamesController.btnBack", "frames 10", "show MoreGamesController/root"));
		}

		[Fact]
		public void AMiniGameOpensFromTheMapAndGoesBackToIt()
		{
			var play = Menu();
			string open = play.Run("call SceneController.SetScene Map", "frames 40", MiniGame1, MiniGame1, "frames 40", "show MGController",
				"show MGController/back/game/floorplan(Clone)");
			Assert.Contains("[scene] MG", open);
			Assert.Contains("MGController/back/game/floorplan(Clone): active", open);
			Assert.Contains("/MGController/back/GameName: Floor plan", open);
			Assert.DoesNotContain("Exception", open);
			// From a mini-game, GoToMainMenu ends in the Map scene, not the main menu.
			Assert.Contains("[scene] Map", play.Run("call MGController.GoToMainMenu", "frames 40"));
		}

		[Fact]
		public void TheSurveyOpensOnTheWayBackToTheMapAndItsLinkOnLeaving()
		{
			// The survey edition, with the survey opened (after level 10, as the profile keeps it).
			var play = Menu("GameModes.Survey=true", "MapController.SurveyOpen=true");
			// The same route into the mini-game as above; with the two settings, leaving it passes
			// through the Survey scene instead of the map.
			string back = play.Run("call SceneController.SetScene Map", "frames 40", MiniGame1, MiniGame1, "frames 40",
				"call MGController.GoToMainMenu", "frames 40", "show SurveyController/root");
			Assert.Contains("[scene] Survey", back);
			Assert.Contains("SurveyController/root: active", back);
			string left = play.Run("call SurveyController.GoToMainMenu", "frames 40");
			Assert.Contains("OpenURL https://example.com/survey", left);
			Assert.Contains("[scene] MainMenu", left);
		}

		/// <summary>
		/// Full hierarchy path with the root first and names joined by "/", the form the click
		/// command takes.
		/// </summary>
		static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

		// The numbers of the tiles to click, in turn, that put the floor plan together from where its tiles lie; null when
		// no clicks can.
		static List<int> Solution(mgBarleyBreak mg)
		{
			// Index c stands for column c % 3 and row c / 3 of field; the empty cell gives "0",
			// and every other cell gives the number on its tile's first child.
			string start = string.Concat(Enumerable.Range(0, 9).Select(c => mg.field[c % 3, c / 3]).Select(t => t == null ? "0" : t.GetChild(0).GetComponent<Text>().text));
			// Each arrangement reached points to the one it came from; the start's null ends the
			// walk back.
			var from = new Dictionary<string, string> { { start, null } };
			var queue = new Queue<string>(new[] { start });
			while (queue.Count > 0)
			{
				string s = queue.Dequeue();
				// Solved board: tiles 1 to 8 in reading order, with the empty cell last at
				// field[2, 2].
				if (s == "123456780")
				{
					var clicks = new List<int>();
					// The tile clicked at each step is the one that now stands where the previous
					// arrangement's empty cell was, and Insert(0) restores the playing order. E.g.
					// from "123456708", swapping index 8 in gives the goal; the predecessor's "0"
					// is at 7, goal[7] is '8', so the result is [8].
					for (; from[s] != null; s = from[s]) clicks.Insert(0, s[from[s].IndexOf('0')] - '0');
					return clicks;
				}
				int empty = s.IndexOf('0');
				// Above and below are ±3; left only off the first column, right only off the last;
				// -1 marks a missing side and is dropped with the rows beyond the board.
				foreach (int c in new[] { empty - 3, empty + 3, empty % 3 > 0 ? empty - 1 : -1, empty % 3 < 2 ? empty + 1 : -1 })
				{
					if (c < 0 || c > 8) continue;
					char[] next = s.ToCharArray();
					next[empty] = next[c];
					next[c] = '0';
					string n = new string(next);
					// The visited check queues each arrangement once, at most 9! = 362880, and
					// breadth-first order gives the fewest clicks.
					if (!from.ContainsKey(n)) { from[n] = s; queue.Enqueue(n); }
				}
			}
			// The queue ran dry before reaching the solved board, so this mix cannot be put
			// together.
			return null;
		}

		// The floor plan, opened from the map: its eight numbered tiles are mixed, a tile slides only into the empty cell, and
		// slid in the right order they put the plan together.
		[Fact]
		public void TheFloorPlansMixedTilesSlideOnlyIntoTheEmptyCellAndArePutTogether()
		{
			var play = Menu();
			play.Run("call SceneController.SetScene Map", "frames 40", MiniGame1, MiniGame1, "frames 40");
			mgBarleyBreak mg = null;
			List<int> clicks = null;
			// Every mix can be put together.
			for (int i = 0; i < 8; i++)
			{
				// From the second round on, the mini-game is left and opened again, so eight mixes
				// are each checked for a solution.
				if (i > 0) play.Run("call MGController.GoToMainMenu", "frames 40", "call MapController.btnPlay", "frames 40");
				mg = (mgBarleyBreak)Object.FindObjectsOfType(typeof(mgBarleyBreak)).Single();
				clicks = Solution(mg);
				Assert.NotNull(clicks);
			}
			string tile = "click " + Path(mg.transform) + "/field/t";

			// A tile two cells away from the empty one stays.
			Vector2 empty = Enumerable.Range(0, 9).Select(c => new Vector2(c % 3, c / 3)).Single(c => mg.field[(int)c.x, (int)c.y] == null);
			// Every cell of a 3 × 3 board has one at distance two (from (0, 0): (2, 0), (1, 1),
			// (0, 2)); since it is not next to the empty cell, it must stay, and so the clicks
			// found above still fit.
			Vector2 far = Enumerable.Range(0, 9).Select(c => new Vector2(c % 3, c / 3)).First(c => Mathf.Abs(c.x - empty.x) + Mathf.Abs(c.y - empty.y) == 2);
			Transform stays = mg.field[(int)far.x, (int)far.y];
			play.Run("click " + Path(stays), "frames 8");
			Assert.Equal(far, mg.GetCell(stays));

			// Eight frames per click let each slide finish before the next.
			foreach (int n in clicks) play.Run(tile + (n - 1), "frames 8");
			for (int c = 0; c < 8; c++)
			{
				Transform t = mg.field[c % 3, c / 3];
				Assert.Equal((c + 1).ToString(), t.GetChild(0).GetComponent<Text>().text);
				Assert.Equal(mg.Pos(c % 3, c / 3).x, t.localPosition.x, 3);
				Assert.Equal(mg.Pos(c % 3, c / 3).y, t.localPosition.y, 3);
			}
			Assert.Null(mg.field[2, 2]);
		}

		[Fact]
		public void HelpTurnsItsPagesWithinTheFourAndTheTutorialWindowShows()
		{
			var play = Menu();
			string help = play.Run("call windowHelp.Show", "frames 10", "show windowHelp");
			Assert.Contains("windowHelp: active", help);
			Assert.Contains("text: 1/4", help);
			Assert.DoesNotContain("Exception", help);
			// Four Rights from page 1 would go past page 4; the counter staying at 4/4 shows Right
			// stops there.
			Assert.Contains("text: 4/4", play.Run("call windowHelp.Right", "call windowHelp.Right", "call windowHelp.Right", "call windowHelp.Right", "show windowHelp"));
			Assert.Contains("text: 3/4", play.Run("call windowHelp.Left", "show windowHelp"));
			var page = windowHelp.instance.transform.Find("window/content/p3").gameObject;
			Assert.True(page.activeSelf && !windowHelp.instance.transform.Find("window/content/p4").gameObject.activeSelf);
			Assert.Contains("windowHelp/window: inactive", play.Run("call windowHelp.Ok", "frames 10", "show windowHelp/window"));

			string tutorial = play.Run("call windowTutorial.Show", "frames 10", "show windowTutorial/window");
			Assert.Contains("windowTutorial/window: active", tutorial);
			Assert.DoesNotContain("Exception", tutorial);
		}

		[Fact]
		public void InfoWindowsShowTheirPanels()
		{
			var play = Menu();
			string info = play.Run("call windowInfo.Show", "frames 10", "call windowInfo.Ok", "frames 10", "show windowInfo/window",
				"call windowInfo.Hide", "frames 10", "show windowInfo/window");
			// Ok alone leaves the info window up; only Hide closes it.
			Assert.Contains("windowInfo/window: active\nwindowInfo/window: inactive", info.Replace("\r", ""));

			System.Func<string, bool> shown = p => windowInfoMorph.instance.transform.Find("window/content/up/" + p).gameObject.activeSelf;
			play.Run("call windowInfoMorph.Show 3", "frames 10");
			Assert.True(shown("morph") && !shown("collectables"));
			play.Run("call windowInfoMorph.Ok", "frames 10", "call windowInfoMorph.ShowCollectables", "frames 10");
			Assert.True(!shown("morph") && shown("collectables"));
			// No level is loaded: the first picture.
			Assert.True(shown("collectables/img1") && !shown("collectables/img2"));
			Assert.Contains("windowInfoMorph/window: active", play.Run("show windowInfoMorph/window"));
		}

		[Fact]
		public void QuitAsksFirstAndThenEndsTheGame()
		{
			var play = Menu();
			string cancel = play.Run("call MenuController.btnExit", "frames 10", "show windowAreYou/window", "call windowAreYou.Cancel", "frames 10", "show windowAreYou/window");
			Assert.Contains("windowAreYou/window: active\nwindowAreYou/window: inactive", cancel.Replace("\r", ""));
			Assert.False(Application.quitRequested);

			string quit = play.Run("call MenuController.btnExit", "frames 10", "call windowAreYou.Ok");
			Assert.Contains("Application.Quit", quit);
			Assert.True(Application.quitRequested);
			// Ten more frames after the quit leave Time.time unchanged.
			float time = Time.time;
			play.Run("frames 10");
			Assert.Equal(time, Time.time);
		}
	}
}
