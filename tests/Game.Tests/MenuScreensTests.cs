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
			var play = new Play(new[] { "GameModes.showLogo=false", "GameModes.showVideo=false" }.Concat(settings).ToArray());
			play.Run("frames 40", "type Alice", "call windowNewPlayer.Ok", "frames 20");
			return play;
		}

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
			Assert.Contains("[scene] Map", play.Run("call MGController.GoToMainMenu", "frames 40"));
		}

		[Fact]
		public void TheSurveyOpensOnTheWayBackToTheMapAndItsLinkOnLeaving()
		{
			// The survey edition, with the survey opened (after level 10, as the profile keeps it).
			var play = Menu("GameModes.Survey=true", "MapController.SurveyOpen=true");
			string back = play.Run("call SceneController.SetScene Map", "frames 40", MiniGame1, MiniGame1, "frames 40",
				"call MGController.GoToMainMenu", "frames 40", "show SurveyController/root");
			Assert.Contains("[scene] Survey", back);
			Assert.Contains("SurveyController/root: active", back);
			string left = play.Run("call SurveyController.GoToMainMenu", "frames 40");
			Assert.Contains("OpenURL https://example.com/survey", left);
			Assert.Contains("[scene] MainMenu", left);
		}

		[Fact]
		public void ASlidingTileMovesOnlyIntoTheEmptyCell()
		{
			var play = Menu();
			// The floor plan's field as its prefab holds it: eight tiles, each an image with its number.
			var game = new GameObject("floorplan", typeof(RectTransform));
			var field = new GameObject("field", typeof(RectTransform));
			field.transform.SetParent(game.transform, false);
			for (int i = 0; i < 8; i++)
			{
				var tile = new GameObject("t" + i, typeof(RectTransform));
				tile.AddComponent<Image>();
				tile.transform.SetParent(field.transform, false);
				var n = new GameObject("n", typeof(RectTransform));
				n.AddComponent<Text>();
				n.transform.SetParent(tile.transform, false);
			}
			var mg = game.AddComponent<mgBarleyBreak>();
			Assert.Contains("/floorplan/field/t7/n: 8", play.Run("frames 1", "show floorplan"));

			Vector2 empty = Enumerable.Range(0, 9).Select(c => new Vector2(c % 3, c / 3)).Single(c => mg.field[(int)c.x, (int)c.y] == null);
			Vector2 next = empty.x > 0 ? empty - new Vector2(1, 0) : empty + new Vector2(1, 0);
			Transform moved = mg.field[(int)next.x, (int)next.y];
			play.Run("click floorplan/field/" + moved.name, "frames 10");
			Assert.Equal(empty, mg.GetCell(moved));
			Assert.Equal(mg.Pos((int)empty.x, (int)empty.y).x, moved.localPosition.x, 3);
			Assert.Equal(mg.Pos((int)empty.x, (int)empty.y).y, moved.localPosition.y, 3);

			// A tile two cells away from the empty one stays.
			Vector2 far = Enumerable.Range(0, 9).Select(c => new Vector2(c % 3, c / 3)).First(c => Mathf.Abs(c.x - next.x) + Mathf.Abs(c.y - next.y) == 2);
			Transform stays = mg.field[(int)far.x, (int)far.y];
			play.Run("click floorplan/field/" + stays.name, "frames 10");
			Assert.Equal(far, mg.GetCell(stays));
			Assert.Null(mg.field[(int)next.x, (int)next.y]);
		}

		[Fact]
		public void HelpTurnsItsPagesWithinTheFourAndTheTutorialWindowShows()
		{
			var play = Menu();
			string help = play.Run("call windowHelp.Show", "frames 10", "show windowHelp");
			Assert.Contains("windowHelp: active", help);
			Assert.Contains("text: 1/4", help);
			Assert.DoesNotContain("Exception", help);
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
			float time = Time.time;
			play.Run("frames 10");
			Assert.Equal(time, Time.time);
		}
	}
}
