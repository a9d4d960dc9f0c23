/*
 * Exercises the in-game level editor, mostly on level 1 and once on level 32: F12 on and off,
 * dragging, deleting and undo, the cutscene and manipulator tabs, and saving to XML. Level copies
 * Assets first and hands back the extensionless path of level 1's files in that copy, so Save
 * writes there and the test can read, delete and compare them. Building and EnvPos read positions
 * straight from the scene objects, and the asserts compare them with exact vectors.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The level editor in level 1 (F12, allowed by GameModes.EditorDisabled=false): the level is read from and
	// saved to a copy of Assets, so the shipped files stay as they are.
	public class EditorTests
	{
		/// <summary>
		/// Scene paths of the two building colliders and of the bush that are clicked and dragged
		/// in level 1.
		/// </summary>
		const string Food = "Level/Buildings/FOOD/_colliders/c0", Farm = "Level/Buildings/Farm/_colliders/c0", Bush = "Level/Env/plants_bush";

		static Play Level(out string levels)
		{
			var play = new Play("GameModes.showLogo=false", "GameModes.EditorDisabled=false");
			string assets = Play.CopyAssets();
			// Save adds .xml for the level and _env.xml for its scenery to this path.
			levels = Path.Combine(assets, "StreamingAssets/Levels/el8level1");
			play.Run(Play.ToMap, "click MapController/back/art/buttons/buttons/btn_1", "frames 20",
				"call IntroController.btnSkip", "frames 80", "call windowBriffing.Ok", "frames 20");
			return play;
		}

		static BuildingComponent Building(string name)
		{
			return (BuildingComponent)GameObject.Find("Level/Buildings/" + name).GetComponent(typeof(BuildingComponent));
		}

		static Vector2 EnvPos()
		{
			return ((EnvComponent)GameObject.Find(Bush).GetComponent(typeof(EnvComponent))).Pos;
		}

		[Fact]
		public void F12SwitchesTheEditorOnAndOffAndTheGameStopsWhileItIsOn()
		{
			string levels;
			var play = Level(out levels);
			// The click sends the only worker out, leaving 0/1. With the editor on, 200 frames
			// pass and it does not return. After F12 off, the same wait finishes the job: r2
			// becomes 3 and the worker is back at 1/1.
			play.Run("click " + Food, "key F12", "frames 200");
			Assert.True(EditorController.instance.Active);
			Assert.Contains("workers: 0/1", play.Run("show iUI"));
			play.Run("key F12", "frames 200");
			Assert.False(EditorController.instance.Active);
			string back = play.Run("show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 3", back);
			Assert.Contains("workers: 1/1", back);
		}

		[Fact]
		public void ABuildingDraggedInEditModeMovesSitsOnAPointInReachAndStaysPutOnceTheEditorIsOff()
		{
			string levels;
			var play = Level(out levels);
			// FOOD dragged by 300 lands at (400,100) with no way point. Farm starts at (200,0);
			// dragged by (-95,95) it would be at (105,95) but ends at (100,100) on point 2, so it
			// snaps to a point within reach.
			string shown = play.Run("key F12", "drag " + Food + " 300 0", "drag " + Farm + " -95 95");
			Assert.DoesNotContain("Exception", shown);
			Assert.Equal(new Vector2(400, 100), Building("FOOD").Pos);
			Assert.Null(Building("FOOD").ConnectedPoint);
			Assert.Equal(new Vector2(100, 100), Building("Farm").Pos);
			Assert.Equal(2, Building("Farm").ConnectedPoint.Index);
			// With the editor off, a drag must leave Farm where it is.
			play.Run("key F12", "drag " + Farm + " 0 200");
			Assert.Equal(new Vector2(100, 100), Building("Farm").Pos);
		}

		[Fact]
		public void DeletedBuildingsAndSceneryComeBackOnUndoLastFirst()
		{
			string levels;
			var play = Level(out levels);
			// Delete removes whatever is selected, building or scenery, so show finds nothing at
			// either path.
			string gone = play.Run("key F12", "click " + Farm, "gui Delete", "click " + Bush, "gui Delete", "show " + Farm, "show " + Bush);
			Assert.Contains("nothing at " + Farm, gone);
			Assert.Contains("nothing at " + Bush, gone);
			// One Undo restores only the bush, the last deleted, at (50,60), and Farm is still
			// gone.
			string undone = play.Run("gui Undo", "show " + Farm, "show " + Bush);
			Assert.Contains("nothing at " + Farm, undone);
			Assert.Equal(new Vector2(50, 60), EnvPos());
			// The second Undo restores Farm, and a drag of (0,-100) from its start at (200,0)
			// gives (200,-100).
			play.Run("gui Undo", "drag " + Farm + " 0 -100");
			Assert.Equal(new Vector2(200, -100), Building("Farm").Pos);
			Assert.DoesNotContain("Exception", play.Run());
		}

		// The cutscenes tab lists the level's cinemations and makes a new one; picking a unit for an event keeps the tab.
		[Fact]
		public void TheCutscenesTabChoosesACinemationOrANewOneAndKeepsItsTabWhenAUnitIsPicked()
		{
			string levels;
			var play = Level(out levels);
			// With the cutscenes tab open, the field holds this key after the . button is pressed,
			// and the box shows boat#0.
			string chosen = play.Run("key F12", "gui cutscenes", "gui unitfinished:Worker:boat(1):7", "frames 1", "gui .", "frames 1", "show gui");
			Assert.Contains("field: unitfinished:Worker:boat(1):7", chosen);
			Assert.Contains("choice: [x] cutscenes", chosen);
			Assert.Contains("box: boat#0", chosen);
			// Clicking FOOD picks it as the event's unit. The tab stays on cutscenes and shows the
			// quoted message instead of a unit box.
			string picked = play.Run("click " + Food, "frames 1", "show gui");
			Assert.Contains("choice: [x] cutscenes", picked);
			Assert.Contains("box: юнит не подготовлен для анимации", picked);
			// new, followed by a typed name, appends a second cinemation called opening and makes
			// it the active one, index 1.
			play.Run("gui new", "frames 1", "type opening", "frames 1");
			Assert.Equal(2, CinemaController.instance.cinemations.Length);
			Assert.Equal("opening", CinemaController.instance.cinemations[1].name);
			Assert.Equal(1, CinemaController.instance.cinemationActive);
		}

		// The manipulator's "pick a point": the next click in the level gives the new command the way point nearest to it.
		[Fact]
		public void TheManipulatorsPointPickTakesTheWayPointNearestTheNextClick()
		{
			var play = new Play("GameModes.showLogo=false", "GameModes.EditorDisabled=false");
			// Level 32 is opened as after a win of 31. The elevator is selected and + adds a
			// command to it.
			play.Run(Play.ToMap, "call MapController.UpdateInfo el8level31 3 100", "frames 60", "click MapController/back/art/locations/page3/buttons/btn_32",
				"frames 100", "call windowBriffing.Ok", "frames 20", "key F12", "click Level/Buildings/l32_elevator/_colliders/c0", "frames 1", "gui +", "frames 1");
			// After the point-pick button, the click on Farm is taken as a point, not a selection.
			// The command gets way point 4 and ↑ sets UP, while the elevator stays selected and
			// point mode ends.
			string shown = play.Run("gui Выбрать точку", "frames 1", "click Level/Buildings/Farm/_colliders/c0", "frames 1", "gui ↑", "frames 1");
			ManipulatedPoint point = Building("l32_elevator").building.LevelParams[0].ManipulatedPoints[0];
			Assert.Equal(4, point.PointIndex);
			Assert.Equal("UP", point.PointCommand);
			Assert.Equal("l32_elevator", EditorController.instance.SelectedBuilding.name);
			Assert.False(EditorController.instance.SelectWayPointMode);
			Assert.DoesNotContain("Exception", shown);
		}

		[Fact]
		public void SaveWritesTheLevelAndItsSceneryAndLoadingThemGivesTheSameLevel()
		{
			string levels;
			var play = Level(out levels);
			play.Run("key F12", "drag " + Food + " 300 0", "drag " + Bush + " 30 40", "gui Save");
			// Read now so the files can be deleted, written again and compared below.
			string level = File.ReadAllText(levels + ".xml"), env = File.ReadAllText(levels + "_env.xml");
			Assert.Contains("<settings back=\"el8level1\"", level);
			Assert.Contains("<building name=\"FOOD\" level=\"0\" x=\"400\" y=\"100\"", level);
			// A building on a way point is saved with point, distance, angle and invert instead of
			// x and y.
			Assert.Contains("<building name=\"BuildingPlace\" level=\"0\" point=\"4\" distance=\"0\" angle=\"0\" invert=\"False\" allowed=\"House\" />", level);
			Assert.Contains("<env name=\"bush\" collection=\"plants\" order=\"20\" x=\"80\" y=\"100\" />", env);
			// Loading the saved files puts FOOD at (400,100) and the bush at (80,100), its (50,60)
			// start plus the (30,40) drag.
			play.Run("call XmlController.LevelLoad", "frames 20");
			Assert.Equal(new Vector2(400, 100), Building("FOOD").Pos);
			Assert.Equal(new Vector2(80, 100), EnvPos());
			File.Delete(levels + ".xml");
			File.Delete(levels + "_env.xml");
			// Saving again after the load must give exactly the same text, so a save and load
			// round trip changes nothing.
			play.Run("gui Save");
			Assert.Equal(level, File.ReadAllText(levels + ".xml"));
			Assert.Equal(env, File.ReadAllText(levels + "_env.xml"));
		}
	}
}
