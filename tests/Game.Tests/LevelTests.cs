/*
 * Plays the first level through a scripted Play session and checks the text it dumps and the
 * controller singletons. Level builds a new Play with the logo turned off, goes to the map, opens
 * level 1, skips its intro and confirms the briefing, returning both the session and everything
 * its show commands printed. Each test starts from Level, then sends more click, frames and show
 * commands and asserts on the returned lines. LevelEndTests also starts its runs from Level.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The first level (el8level1): chosen on the map, briefed, loaded, then played by clicking its buildings.
	public class LevelTests
	{
		/// <summary>
		/// Sends the one free worker to harvest the food bush; several tests use it to start a job
		/// or to collect resources.
		/// </summary>
		const string Food = "click Level/Buildings/FOOD/_colliders/c0";

		// From the start to the running level: the difficulty, map, level 1, its intro skipped, loading, the briefing's Ok.
		internal static Play Level(out string shown)
		{
			var play = new Play("GameModes.showLogo=false");
			// The frame counts let the scene loads and the intro finish before the next call; each
			// show command adds that object's lines to the output, so shown holds both the
			// briefing and the iUI panel.
			shown = play.Run(Play.ToMap, "click MapController/back/art/buttons/buttons/btn_1", "frames 20", "call IntroController.btnSkip", "frames 80",
				"show windowBriffing/window", "call windowBriffing.Ok", "frames 20", "show iUI");
			return play;
		}

		[Fact]
		public void TheFirstLevelLoadsFromTheMapWithItsBriefing()
		{
			string shown;
			var play = Level(out shown);
			Assert.Contains("[scene] Loading", shown);
			Assert.Contains("[scene] Level", shown);
			Assert.Contains("/windowBriffing/window/content/up/Name: The first village", shown);
			Assert.Contains("Repair and upgrade the farm", shown);
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 4", shown);
			Assert.Contains("/iUI/root/upperPanel/panel/workers: 1/1", shown);
			Assert.DoesNotContain("Exception", shown);
			// The map is hidden while the level runs: its buttons can't be clicked.
			string map = play.Run("click MapController/back/art/buttons/buttons/btn_1", "frames 20");
			Assert.Contains("nothing at MapController/back/art/buttons/buttons/btn_1", map);
			Assert.DoesNotContain("[scene]", map);
		}

		[Fact]
		public void AWorkerHarvestsFoodAndBringsItHome()
		{
			string shown;
			var play = Level(out shown);
			// Right after the click the only worker is out, so the counter reads 0/1; after 120
			// frames he is back and r2 reads 3.
			string sent = play.Run(Food, "show iUI");
			Assert.Contains("workers: 0/1", sent);
			string back = play.Run("frames 120", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 3", back);
			Assert.Contains("workers: 1/1", back);
			// The bush is gone; the level's other bush stays.
			Assert.Equal(9, BuildingsController.instance.Buildings.Single(b => b.building.Name == "FOOD").ConnectedPoint.Index);
			Assert.DoesNotContain("Exception", back);
		}

		[Fact]
		public void ABuildingBehindABlockerHasNoPath()
		{
			string shown;
			var play = Level(out shown);
			// The tree sits behind the woodblock, so the click is refused and the worker stays
			// home at 1/1.
			string refused = play.Run("click Level/Buildings/restree/_colliders/c0", "show InfoPanel", "show iUI");
			Assert.Contains("/InfoPanel/Header: There is no path to this place.", refused);
			Assert.Contains("workers: 1/1", refused);
		}

		[Fact]
		public void AnUpgradeWithoutResourcesShowsWhatIsMissing()
		{
			string shown;
			var play = Level(out shown);
			string refused = play.Run("click Level/Buildings/Main/_colliders/c0", "show InfoPanel", "show iUI");
			Assert.Contains("/InfoPanel/Header: Not enough resources:", refused);
			Assert.Contains("/InfoPanel/Desc: 6<sprite=1>", refused);
			Assert.Contains("workers: 1/1", refused);
		}

		[Fact]
		public void AJobWithoutAFreeWorkerWaitsInTheQueue()
		{
			string shown;
			var play = Level(out shown);
			// The worker is busy with the food, so the block's job waits and stackNext shows 1;
			// after 250 frames both jobs are done, r1 has gone from 4 to 8 and the block is gone.
			string queued = play.Run(Food, "click Level/Buildings/woodblock/_colliders/c0", "frames 20", "show Level/Buildings/woodblock/stackNext");
			Assert.Contains("/Level/Buildings/woodblock/stackNext/txt: 1", queued);
			string done = play.Run("frames 250", "show iUI", "show Level/Buildings/woodblock");
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 8", done);
			Assert.Contains("nothing at Level/Buildings/woodblock", done);
		}

		[Fact]
		public void AHouseBuiltOnTheSiteIsDemolishedWithARefund()
		{
			string shown;
			var play = Level(out shown);
			// Harvesting first pays for the house, which brings r2 down to 0; demolishing it with
			// btn1 gives the 3 back.
			string built = play.Run(Food, "frames 120", "click Level/Buildings/BuildingPlace/_colliders/c0", "click iUI/root/UIPanel/btn0",
				"frames 100", "show Level/Buildings/House", "show iUI");
			Assert.Contains("Level/Buildings/House: active", built);
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 0", built);
			string demolished = play.Run("click Level/Buildings/House/_colliders/c0", "click iUI/root/UIPanel/btn1", "frames 200",
				"show Level/Buildings/BuildingPlace", "show iUI");
			Assert.Contains("Level/Buildings/BuildingPlace: active", demolished);
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 3", demolished);
			Assert.DoesNotContain("Exception", built + demolished);
		}
	}
}
