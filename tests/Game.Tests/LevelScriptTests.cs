using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Level scripts: action triggers, the manipulator's auto-commands, moving buildings, EL8Manager's per-level scripts
	// and the l*_* components, each in the level that holds it (el8level15, 31..38, 54), played from the map.
	public class LevelScriptTests
	{
		static Play Level(int n, out string shown)
		{
			var play = new Play("GameModes.showLogo=false");
			shown = play.Run(Play.ToMap, "call MapController.UpdateInfo el8level" + (n - 1) + " 3 100", "frames 60",
				"click MapController/back/art/locations/page" + (n - 1) / 10 + "/buttons/btn_" + n, "frames 100",
				"call windowBriffing.Ok", "frames 20");
			return play;
		}

		static BuildingComponent B(string name, int i = 0) { return BuildingsController.instance.GetBuilding(name, i); }

		// el8level32: the elevator's repair fires a trigger that removes the blocker, whose removal unlocks the second farm;
		// at level 1 the elevator's auto-command raises the farm every few seconds, and the farm's level 2 sets the elevator's.
		[Fact]
		public void TriggersAndTheElevatorsAutoCommandsPlayTheLevel()
		{
			string shown;
			var play = Level(32, out shown);
			Assert.True(B("Farm", 1).Blocked);
			string opened = play.Run("click Level/Buildings/l32_elevator/_colliders/c0", "frames 100", "show Level/Buildings/woodblock");
			Assert.Contains("nothing at Level/Buildings/woodblock", opened);
			Assert.False(B("Farm", 1).Blocked);
			Assert.Equal(0, B("Farm").Level);
			play.Run("frames 200");
			Assert.Equal(1, B("Farm").Level);
			string won = play.Run("frames 200", "show windowWinner/window");
			Assert.Equal(2, B("l32_elevator").Level);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + opened + won);
		}

		// el8level31: a watcher walks its round of points; while a worker is at the fawn's spot it stands frozen, then walks on.
		[Fact]
		public void WatchersWalkTheirRoundAndStandStillWhileTheSpotIsWorked()
		{
			string shown;
			var play = Level(31, out shown);
			var watcher = B("l17_goblinwatcher");
			Vector2 from = watcher.Pos;
			string party = play.Run("frames 20", "show Level/Buildings/l17_goblinparty");
			Assert.NotEqual(from, watcher.Pos);
			Assert.Contains("/Level/Buildings/l17_goblinparty/cloud/back/text: Hey, more cake!", party);
			play.Run("click Level/Buildings/l17_fawnspot/_colliders/c0");
			Vector2 frozen = watcher.Pos;
			play.Run("frames 40");
			Assert.True(((MovingUnit)watcher.GetComponent(typeof(MovingUnit))).Freeze);
			Assert.Equal(frozen, watcher.Pos);
			string on = play.Run("frames 80");
			Assert.Equal(1, B("l17_fawnspot").Level);
			Assert.NotEqual(frozen, watcher.Pos);
			Assert.DoesNotContain("Exception", shown + party + on);
		}

		// el8level15: the scene's EL8Manager holds the win back; the giant's auto-command only counts, his throw lowers the farm
		// a moment later, and his defeat releases the win.
		[Fact]
		public void TheGiantsThrowLowersTheFarmAndHisDefeatReleasesTheWin()
		{
			string shown;
			var play = Level(15, out shown);
			Assert.True(GameController.instance.delayedWin);
			play.Run("frames 95");
			Assert.Equal(1, B("Farm").Level);
			play.Run("frames 40");
			Assert.Equal(0, B("Farm").Level);
			string won = play.Run("click Level/Buildings/l15_boss/_colliders/c0", "frames 200", "show windowWinner/window");
			Assert.Equal(1, B("l15_boss").Level);
			Assert.False(GameController.instance.delayedWin);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level35: the monster's auto-command only counts; its throw raises the rubble two seconds later.
		[Fact]
		public void TheMonstersThrowRaisesTheRubble()
		{
			string shown;
			var play = Level(35, out shown);
			play.Run("frames 80");
			Assert.Equal(0, B("l35_rubble").Level);
			play.Run("frames 60");
			Assert.Equal(1, B("l35_rubble").Level);
			string won = play.Run("click Level/Buildings/l35_monster/_colliders/c0", "frames 200", "show windowWinner/window");
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level38: every 30 s the ogre freezes the units near him and makes the listed buildings refuse clicks for 5 s.
		[Fact]
		public void TheOgreFreezesTheWorkersAndLocksTheFoodForFiveSeconds()
		{
			string shown;
			var play = Level(38, out shown);
			var worker = UnitsController.instance.AllUnits[0];
			string locked = play.Run("frames 640", "click Level/Buildings/FOOD/_colliders/c0", "show iUI");
			Assert.True(worker.Freeze);
			Assert.False(B("FOOD").building.LevelParams[0].Interactible);
			Assert.Contains("workers: 1/1", locked);
			string freed = play.Run("frames 120", "click Level/Buildings/FOOD/_colliders/c0", "show iUI");
			Assert.False(worker.Freeze);
			Assert.Contains("workers: 0/1", freed);
			Assert.DoesNotContain("Exception", shown + locked + freed);
		}

		// el8level33: the troll walks his loop, blocks the altar by his stop, and falls into the pit once it is dug.
		[Fact]
		public void TheTrollBlocksTheAltarAndFallsIntoThePit()
		{
			string shown;
			var play = Level(33, out shown);
			play.Run("click Level/Buildings/l26_hole/_colliders/c0", "frames 160");
			Assert.True(B("ResGen").Blocked);
			play.Run("click Level/Buildings/l26_hole/_colliders/c0", "frames 180");
			Assert.Equal(2, B("l26_hole").Level);
			Assert.False(B("ResGen").Blocked);
			string won = play.Run("frames 300", "show windowWinner/window");
			var troll = (UnitComponent)B("l26_miniboss");
			Assert.Equal("Death", troll.CurrentState);
			Assert.Equal(2, troll.Level);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level54: the boss sets the laboratory by each stop of his loop back to level 0.
		[Fact]
		public void TheBossBreaksTheLaboratoriesByHisStops()
		{
			string shown;
			var play = Level(54, out shown);
			Assert.Equal(0, B("Laboratory", 0).Level);
			Assert.Equal(1, B("Laboratory", 1).Level);
			string later = play.Run("frames 400");
			Assert.Equal(0, B("Laboratory", 1).Level);
			Assert.Equal(1, B("Laboratory", 2).Level);
			Assert.DoesNotContain("Exception", shown + later);
		}

		// el8level36: a freed fawn and a fed sheep walk where their next level sends them; a built bookshelf opens its page.
		[Fact]
		public void TheFawnAndTheSheepWalkOffAndTheBookshelfOpensItsPage()
		{
			string shown;
			var play = Level(36, out shown);
			play.Run("click Level/Buildings/l15_fawn/_colliders/c0", "frames 100");
			var fawn = (UnitComponent)B("l15_fawn");
			Assert.Equal(6, fawn.ConnectedPoint.Index);
			Assert.Equal("Idle", fawn.CurrentState);
			string page = play.Run("click Level/Buildings/l7_bookshelf/_colliders/c0", "frames 120", "show iUI/root/UI");
			Assert.Contains("/iUI/root/UI/text/back/txt: An old book tells of the fawn who lived by the river.", page);
			string won = play.Run("click Level/Buildings/l14_sheep/_colliders/c0", "frames 200", "show windowWinner/window");
			Assert.Equal(5, B("l14_sheep").ConnectedPoint.Index);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + page + won);
		}

		// el8level37: the golem picks up the bowl and brings it to the flower's place, where it pours, is dropped, and the
		// flower grows to level 2 a second later.
		[Fact]
		public void TheGolemBringsTheBowlAndTheFlowerGrows()
		{
			string shown;
			var play = Level(37, out shown);
			var golem = (Golem)UnitsController.instance.GetAllUnits(UnitType.golem)[0];
			play.Run("click Level/Buildings/l4_bowl/_colliders/c0", "frames 100");
			Assert.Equal(B("l4_bowl"), golem.Pickup);
			var bowl = golem.Pickup;
			play.Run("click Level/Buildings/l4_bowlplace/_colliders/c0", "frames 40");
			var place = B("l4_bowlplace");
			Assert.Null(golem.Pickup);
			Assert.Equal(place.ConnectedPoint, bowl.ConnectedPoint);
			Assert.True(((Animator)bowl.GetComponentInChildren(typeof(Animator))).GetCurrentAnimatorStateInfo(0).IsName("pouring"));
			Assert.False(place.Colliders[1].gameObject.activeSelf);
			string won = play.Run("frames 200", "show windowWinner/window");
			Assert.Equal(2, place.Level);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// Levels 34, 43, 44, 45 and 48: the scripts whose path no other level takes.
		static bool Playing(Component c, string state) { return ((Animator)c.GetComponentInChildren(typeof(Animator))).GetCurrentAnimatorStateInfo(0).IsName(state); }

		// el8level34: its start counts the "right way" achievement; the mended joist lights the switch, whose levels 1 and 3 send the wagon on.
		[Fact]
		public void TheMineLevelsStartCountsItsAchievementAndTheSwitchMovesTheWagon()
		{
			string shown;
			var play = Level(34, out shown);
			Assert.Contains("/iUI/root/achievement/panel/Desc: Right way", play.Run("show iUI"));
			play.Run("click Level/Buildings/l34_joist/_colliders/c0", "frames 100", "click Level/Buildings/l34_switch/_colliders/c0", "frames 100");
			Assert.True(Playing(B("l35_wagon"), "wagonAnim1"));
			string won = play.Run("click Level/Buildings/l34_switch/_colliders/c0", "frames 100", "click Level/Buildings/l34_switch/_colliders/c0", "frames 150", "show windowWinner/window");
			Assert.True(Playing(B("l35_wagon"), "wagonAnim2"));
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level43: Sonya lies damaged from the load, her home unclickable, and a job for her waits until the placeholder is demolished.
		[Fact]
		public void SonyaStaysDamagedUntilThePlaceholderIsGone()
		{
			string shown;
			var play = Level(43, out shown);
			var sonya = (Sonya)UnitsController.instance.GetAllUnits(UnitType.sonya)[0];
			play.Run("click Level/Buildings/sonyastone/_colliders/c0", "frames 100");
			Assert.Equal(Sonya.State.Damaged, sonya.CurrentState);
			Assert.False(B("SonyaPlace").Colliders[0].gameObject.activeInHierarchy);
			Assert.Equal(0, B("sonyastone").Level);
			string won = play.Run("click Level/Buildings/l43_placeholder/_colliders/c0", "frames 250", "show windowWinner/window");
			Assert.True(B("SonyaPlace").Colliders[0].gameObject.activeInHierarchy);
			Assert.Contains("unitfinished:Sonya:sonyastone(1):4", won);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level44: the running generator fades the level's field out.
		[Fact]
		public void TheGeneratorFadesTheFieldOut()
		{
			string shown;
			var play = Level(44, out shown);
			var field = (SpriteRenderer)LayerMapController.instance.root.FindChild("img").GetComponent(typeof(SpriteRenderer));
			Assert.Equal(1f, field.color.a);
			string won = play.Run("click Level/Buildings/l44_generator/_colliders/c0", "frames 150", "show windowWinner/window");
			Assert.Equal(0f, field.color.a);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level45: the fire giant's auto-command only counts; it plays the flare over the farm's point and lowers the farm a second later.
		[Fact]
		public void TheFireGiantsFlareLowersTheFarm()
		{
			string shown;
			var play = Level(45, out shown);
			play.Run("frames 105");
			Assert.Equal(1, B("Farm").Level);
			Assert.True(Playing(LayerMapController.instance.root, "l45_boss_flare_2"));
			play.Run("frames 30");
			Assert.Equal(0, B("Farm").Level);
			string won = play.Run("click Level/Buildings/l45_boss/_colliders/c0", "frames 200", "show windowWinner/window");
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}

		// el8level48: the flute from the repaired device sets the fawn to play it and unlocks its achievement; the great device's
		// animations stop once it is repaired.
		[Fact]
		public void TheFlutesPickUpSetsTheFawnPiping()
		{
			string shown;
			var play = Level(48, out shown);
			string found = play.Run("click Level/Buildings/l48_device/_colliders/c0", "frames 200", "show iUI");
			Assert.Equal(Fawn.State.Pipe, ((Fawn)UnitsController.instance.GetAllUnits(UnitType.fawn)[0]).CurrentState);
			Assert.Contains("/iUI/root/achievement/panel/Desc: Alien shepherd", found);
			string won = play.Run("click Level/Buildings/l48_bigdevice/_colliders/c0", "frames 150", "show windowWinner/window");
			Assert.False(((Animator)B("l48_bigdevice").transform.FindChild("anim2/anim2").GetComponent(typeof(Animator))).enabled);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + found + won);
		}

		// el8level4: a worker fills the golem's bowl with the well's water and the woken golem picks it up; the bowl's level 2
		// sets him walking off with it to the level's far point (33).
		[Fact]
		public void TheBowlsLevelTwoSetsTheGolemWalkingOff()
		{
			var play = new Play("GameModes.showLogo=false");
			string shown = play.Run(Play.ToMap, "call MapController.UpdateInfo el8level3 3 100", "frames 60",
				"click MapController/back/art/buttons/buttons/btn_4", "frames 100",
				"call windowBriffing.Ok", "frames 20", "click Level/Buildings/Well/_colliders/c0", "click Level/Buildings/GolemPlace/_colliders/c0");
			for (int i = 0; i < 500 && iUI.instance.ResourcesLevel[3] == 0; i++) shown += play.Run("frames 1");
			shown += play.Run("click Level/Buildings/l4_bowl/_colliders/c0", "frames 100", "click Level/Buildings/l4_bowl/_colliders/c0");
			var bowl = B("l4_bowl");
			for (int i = 0; i < 100 && bowl.Level < 2; i++) shown += play.Run("frames 1");
			var golem = (Golem)UnitsController.instance.GetAllUnits(UnitType.golem)[0];
			string walked = play.Run("frames 3");
			Assert.Equal(Golem.State.Run, golem.CurrentState);
			Assert.Equal(bowl, golem.Pickup);
			walked += play.Run("frames 20");
			Assert.Equal(33, golem.CurrentPosition.Index);
			Assert.Equal(Golem.State.Idle, golem.CurrentState);
			Assert.Contains("unitfinished:Golem:l4_bowl(2):5", shown);
			Assert.DoesNotContain("Exception", shown + walked);
		}

		// el8level11: the scene's EL8Manager holds the win back from the start; the device's level 2 releases it five
		// seconds later.
		[Fact]
		public void TheDevicesLevel2ReleasesTheHeldWin()
		{
			string shown;
			var play = Level(11, out shown);
			Assert.True(GameController.instance.delayedWin);
			string held = play.Run("click Level/Buildings/l11_device/_colliders/c0", "frames 100", "click Level/Buildings/l11_device/_colliders/c0",
				"frames 80", "show windowWinner/window");
			Assert.Equal(2, B("l11_device").Level);
			Assert.True(GameController.instance.delayedWin);
			Assert.Contains("windowWinner/window: inactive", held);
			string won = play.Run("frames 200", "show windowWinner/window");
			Assert.False(GameController.instance.delayedWin);
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + held + won);
		}

		// el8level17: its load turns the lights on (textureFX, which lists the goblins a frame later) and dresses the fawn
		// as the marine.
		[Fact]
		public void TheLoadOfLevel17LightsItAndDressesTheFawn()
		{
			string shown;
			var play = Level(17, out shown);
			var fawn = UnitsController.instance.GetAllUnits(UnitType.fawn)[0];
			Assert.True(textureFX.instance.enabled);
			Assert.True(fawn.transform.Find("ModelHolder/faun/MarinePelvis").gameObject.activeSelf);
			string won = play.Run("click Level/Buildings/fawnbush/_colliders/c0", "frames 200", "show windowWinner/window");
			Assert.Contains("windowWinner/window: active", won);
			Assert.DoesNotContain("Exception", shown + won);
		}
	}
}
