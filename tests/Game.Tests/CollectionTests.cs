/*
 * Each test opens the menu through MenuScreensTests.Menu, drives it with Play.Run script commands
 * (call, click, frames, show) and asserts on the text dump those commands return or on controller
 * state. Several tests set CEController's collection flags directly before opening a screen, so
 * the counts it prints follow from the indices chosen. The achievement test also builds a second
 * Play after leaving the menu, to check that the unlocked tier is still listed in a new session.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The full edition's content: achievements, extras, the collector's screen and the collection room.
	public class CollectionTests
	{
		[Fact]
		public void AnAchievementUnlocksWithItsPopupIsListedWithItsTierAndIsKept()
		{
			var play = MenuScreensTests.Menu();
			// Adding 600 wood passes the first tier, which the list below shows as 500, so the
			// unlock popup is already in the dump after five frames.
			Assert.Contains("Desc: Lumberjack", play.Run("call Achievements.AchievementsInc ach_Lumberjack 600", "frames 5", "show iUI"));
			// The first call returns true because it unlocks ach_Beginner. The repeat returns
			// false, so the same achievement is not reported as unlocked twice.
			Assert.True(Achievements.instance.AchievementsInc("ach_Beginner", 1));
			Assert.False(Achievements.instance.AchievementsInc("ach_Beginner", 1));

			string list = play.Run("call MenuController.btnAchivments", "frames 10", "show windowAchivments");
			// The scroll list has one child per row, 38 in all.
			Assert.Equal(38, windowAchivments.instance.transform.Find("window/content/List/ScrollPanel").childCount);
			Assert.Contains("ScrollPanel/ach_Lumberjack/t1: Lumberjack", list);
			// The next tier of each counted one: 2000 wood after the first 500, 500 food still to go.
			Assert.Contains("t2: Gather 2000 wood", list);
			Assert.Contains("t2: Gather 500 food", list);

			play.Run("call windowAchivments.Close", "frames 10", "call SceneController.SetScene Map", "frames 40");
			// The new Play checks that progress survives: the wood achievement is still on its
			// second tier.
			var again = new Play(false, "GameModes.showLogo=false", "GameModes.showVideo=false");
			Assert.Contains("t2: Gather 2000 wood", again.Run("frames 40", "call MenuController.btnAchivments", "frames 10", "show windowAchivments"));
		}

		[Fact]
		public void ExtrasShowSetAndSaveAWallpaperShowArtCountsAndAGuide()
		{
			var play = MenuScreensTests.Menu();
			const string tab = "call windowExtras.btnSelect windowExtras/window/content/up/buttons/ui/", content = "windowExtras/window/content/up/content/";
			string view = play.Run("call MenuController.btnCE", "frames 10", tab + "wallpaper", "click " + content + "wallpaper/root/wp1", "show windowExtras/window/big");
			Assert.Contains("windowExtras/window/big: active", view);

			string set = play.Run("call windowExtras.wpSet");
			Assert.Contains("Wallpaper set: " + Wallpaper.current + " (Fill)", set);
			// "BM" is the bitmap file header, so wpSet writes the current wallpaper as a BMP even
			// though the source is a jpg.
			Assert.Equal("BM", new string(File.ReadAllBytes(Wallpaper.current).Take(2).Select(b => (char)b).ToArray()));

			string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// The documents folder is created first so wpcaSave has a folder to write into.
			Directory.CreateDirectory(docs);
			string save = play.Run("call windowExtras.wpcaSave", "frames 2", "show iUI");
			// The saved copy's path is the one output line that starts with the documents path.
			// Single fails if there is none or more than one.
			string copy = save.Replace("\r", "").Split('\n').Single(l => l.StartsWith(docs));
			Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "CE/wallpaper/_/1.jpg")), File.ReadAllBytes(copy));
			// Deleting the copy stops repeated runs from leaving files in the documents folder.
			File.Delete(copy);
			Assert.Contains("notification/txt: The wallpaper is saved in your documents folder.", save);
			Assert.Contains("big: inactive", play.Run("click windowExtras/window/big/wp", "frames 2", "show windowExtras/window/big"));

			// Concept art opens full size too, with no button to set it as the wallpaper.
			play.Run(tab + "conceptart", "click " + content + "conceptart/root/ca1");
			Assert.False(windowExtras.instance.transform.Find("window/big").Find("btnSet").gameObject.activeSelf);

			// Setting morph flags 4 and 9 should give exactly 2 of 60 on the morph tab.
			CEController.instance.MorphObjects[4] = CEController.instance.MorphObjects[9] = true;
			Assert.Contains("count: <b>Collected: 2/60</b>", play.Run(tab + "morph", "show windowExtras"));
			CEController.instance.CollectThird[0] = CEController.instance.CollectThird[1] = CEController.instance.CollectThird[15] = true;
			string stones = play.Run(tab + "collectables", "show windowExtras");
			Assert.Contains("count: <b>Collected: 3/60</b>", stones);
			// Stones 0, 1 and 15 split as 2/10 and 1/10, so each group covers ten consecutive
			// indices: 0 and 1 fall in the first group, 15 in the second.
			Assert.Contains(": 2/10", stones);
			Assert.Contains(": 1/10", stones);

			// The guide opens on the general guide, its text and picture.
			string general = play.Run(tab + "guide", "show windowExtras");
			Assert.Contains("guide/content/txt: Send workers to gather, build and repair; finish the tasks before the time runs out.", general);
			// Single needs exactly one Image named "img". Its sprite texture is 4 pixels wide.
			Assert.Equal(4, ((Image)UnityEngine.Object.FindObjectsOfType(typeof(Image)).Single(i => i.name == "img")).sprite.texture.width);
			string guide = play.Run("call windowExtras.btnGuideClick windowExtras/window/content/up/buttons/guideButtons/1", "show windowExtras");
			Assert.Contains("guideButtons/1/txt: Guide: level 1", guide);
			Assert.Contains("txt: Level 1: send workers to the farm first, then clear the road.", guide);
			Assert.Contains("guide/content/i/img: active", play.Run("show windowExtras/window/content/up/content/guide/content/i/img"));
			// After the click, the selected guide button's label is coloured yellow.
			Assert.Equal(Color.yellow, windowExtras.instance.transform.Find("window/content/up/buttons/guideButtons/1/txt").GetComponent<Text>().color);
		}

		[Fact]
		public void TheCollectorsScreenTurnsItsAlchemyPagesAndTheBonusLevelsWaitForTheLastLevel()
		{
			var play = MenuScreensTests.Menu();
			Func<string, bool> shown = p => CEController.instance.transform.Find("back/alchemy/buttons/" + p).gameObject.activeSelf;
			Assert.Contains("[scene] CE", play.Run("call SceneController.SetScene CE", "frames 40"));
			// On page 2 both arrows show. The assertions after it check that returning to page 1
			// hides btnPrev.
			Assert.Contains("page: 2", play.Run("call CEController.btnAlchemy CEController/back/alchemy/buttons/btnNext", "frames 10", "show CEController"));
			Assert.True(shown("btnPrev") && shown("btnNext"));
			Assert.Contains("page: 1", play.Run("call CEController.btnAlchemy CEController/back/alchemy/buttons/btnPrev", "frames 10", "show CEController"));
			Assert.False(shown("btnPrev"));
			Assert.Contains("[scene] MainMenu", play.Run("call CEController.Close", "frames 40"));

			Assert.Contains("notification/txt: Win level 50 to open the bonus content.", play.Run("call MenuController.btnPlayCE", "frames 2", "show iUI"));
			// The notification above shows bonus content stays locked until level 50 is won.
			// UnlockBonusContent lifts that lock, so the same button now opens the Map scene.
			Assert.Contains("[scene] Map", play.Run("call MapController.UnlockBonusContent", "call MenuController.btnPlayCE", "frames 40"));
			Assert.Contains("buttons/btn_51: active", play.Run("call MapController.CEMap", "frames 40", "show MapController/back/art/buttons/buttons/btn_51"));
		}

		[Fact]
		public void TheCollectionRoomCountsStonesAndGearsAndShowsAFullGroup()
		{
			var play = MenuScreensTests.Menu();
			// Indices 0 to 9 fill the first stone group and the first ten gears.
			for (int i = 0; i < 10; i++) CEController.instance.CollectThird[i] = CEController.instance.CollectObjects[i] = true;
			// Gear 12 brings the gear total to 11 of 60 and puts 1 of 10 in the second gear group.
			CEController.instance.CollectObjects[12] = true;
			string room = play.Run("call MenuController.btnShop", "frames 40", "show ShopController");
			Assert.Contains("[scene] Shop", room);
			Assert.Contains("count1: <b>Stones collected: <color=yellow>10</color>/<color=orange>60</color></b>", room);
			Assert.Contains("count2: <b>Gears collected: <color=yellow>11</color>/<color=orange>60</color></b>", room);
			Assert.Contains("count2: <b><color=yellow>1</color>/<color=orange>10</color></b>", room);
			Func<string, bool> shown = p => ShopController.instance.transform.Find("back/art/room/" + p).gameObject.activeSelf;
			// With stone group 0 full, its items 1 to 10 are shown, while group 1 shows none.
			Assert.True(shown("0/1") && shown("0/10") && !shown("1/1"));
			Assert.True(shown("gear/1") && !shown("gear/2") && !shown("gear/light"));
			Assert.Contains("[scene] MainMenu", play.Run("call ShopController.btnBack", "frames 40"));
		}
	}
}
