/*
 * Plays one level per scenario and checks heroes, the golem, the bosses and the scripted units
 * through the game's output and scene state. Level marks level n-1 as won with three stars, turns
 * the map page for n over 10, opens level n and closes its briefing. Most asserts match output
 * lines such as unitreached:Golem:GolemPlace(1):2, which name the event, the unit, the building
 * and two numbers.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Heroes, their homes, the golem, the bosses and the scripted units, each in its own level (el8level3, 11-14, 16),
	// opened on the map as a win of the level before would open it.
	public class HeroTests
	{
		static Play Level(int n)
		{
			var play = new Play("GameModes.showLogo=false");
			// Recording the level before as won opens button btn_n on the map.
			play.Run(Play.ToMap, "call MapController.UpdateInfo el8level" + (n - 1) + " 3 100", "frames 5");
			// The buttons for levels over 10 sit on the next map page.
			if (n > 10) play.Run("call MapController.btnRight", "frames 30");
			string shown = play.Run("click MapController/back/art/buttons/buttons/btn_" + n, "frames 100",
				"call windowBriffing.Ok", "frames 20");
			Assert.Contains("[scene] Level", shown);
			return play;
		}
		static string Click(string building) { return "click Level/Buildings/" + building + "/_colliders/c0"; }
		static int Playing(string sound) { return SoundManager.instance.IsPlaying(sound); }

		[Fact]
		public void EachHeroWalksToItsJobWorksItsSpellAndGoesHome()
		{
			var play = Level(3);
			play.Run(Click("AerinPlace"), Click("TillianPlace"));
			Assert.True(Playing("el5_aerin_hi") > 0 && Playing("el5_tillian_hi") > 0);
			var heroes = new[] { "aerin", "sonya", "tillian", "mortessa", "witcher" };
			// All five stones are clicked in one Run, then 200 frames let each hero work and
			// return.
			string worked = play.Run(heroes.Select(h => Click(h + "stone")).Concat(new[] { "frames 200", "show iUI" }).ToArray());
			for (int i = 0; i < heroes.Length; i++)
			{
				// Turns aerin into Aerin, the unit name used in the output.
				string hero = char.ToUpper(heroes[i][0]) + heroes[i].Substring(1);
				// Hero i finishes on point 3+2i and gets home on point 2+2i, so Aerin gives 3 and
				// 2 and Witcher gives 11 and 10.
				Assert.Contains("unitfinished:" + hero + ":" + heroes[i] + "stone(1):" + (3 + 2 * i), worked);
				Assert.Contains("unitreached:" + hero + ":" + hero + "Place(0):" + (2 + 2 * i), worked);
			}
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 5", worked);
			Assert.Contains("workers: 1/1", worked);
			Assert.DoesNotContain("Exception", worked);
		}

		[Fact]
		public void GriffinsComeWithTheirNestAndTheFawnWorksAndGreets()
		{
			var play = Level(11);
			play.Run(Click("FawnPlace"));
			Assert.True(Playing("el5_tillian_hi") > 0);
			string queued = play.Run(Click("beast"), "show InfoPanel", "show Level/Units");
			// The beast cannot be reached yet, so the click only shows the no-path message.
			Assert.Contains("/InfoPanel/Header: There is no path to this place.", queued);
			// GriffinPlace sends the griffin to the beast, which is removed. The griffin then goes
			// back to GriffinPlace, where its unit ends inactive.
			string done = play.Run(Click("GriffinPlace"), "frames 300", "show Level/Buildings/beast", "show Level/Units/griffin");
			Assert.Contains("unitreached:Griffin:beast(0):3", done);
			Assert.Contains("nothing at Level/Buildings/beast", done);
			Assert.Contains("unitreached:Griffin:GriffinPlace(1):2", done);
			Assert.Contains("Level/Units/griffin: inactive", done);
			string fawn = play.Run(Click("fawnbush"), "frames 200");
			Assert.Contains("unitfinished:Fawn:fawnbush(1):5", fawn);
			Assert.Contains("unitreached:Fawn:FawnPlace(0):4", fawn);
			Assert.DoesNotContain("Exception", done + fawn);
		}

		[Fact]
		public void TheGolemGrowsFromItsFigurineThenKillsAndBreaksABigBlocker()
		{
			var play = Level(12);
			// Before GolemPlace is built the golem is inactive, and a click on golembeast is
			// refused.
			string asleep = play.Run(Click("golembeast"), "show InfoPanel", "show Level/Units/golem");
			Assert.Contains("/InfoPanel/Header: The golem has not woken yet.", asleep);
			Assert.Contains("Level/Units/golem: inactive", asleep);
			// A worker builds GolemPlace and the golem appears. It then clears golembeast and
			// bigrock and goes home, and the figurine is gone from the inventory.
			string grown = play.Run(Click("GolemPlace"), "frames 150", "show Level/Units/golem", Click("golembeast"), Click("bigrock"), "frames 400",
				"show Level/Buildings/golembeast", "show Level/Buildings/bigrock");
			Assert.Contains("unitfinished:Worker:GolemPlace(1):2", grown);
			Assert.Contains("Level/Units/golem: active", grown);
			Assert.Contains("nothing at Level/Buildings/golembeast", grown);
			Assert.Contains("nothing at Level/Buildings/bigrock", grown);
			Assert.Contains("unitreached:Golem:GolemPlace(1):2", grown);
			Assert.Null(Inventory.instance.Get("figurine"));
			Assert.DoesNotContain("Exception", grown);
		}

		[Fact]
		public void TheGolemCarriesAStoneToItsTargetAndBecomesABridgeUntilSentBack()
		{
			var play = Level(12);
			play.Run(Click("GolemPlace"), "frames 150");
			// A second click on GolemPickup brings up btn_drop. After the drop the output shows
			// the golem finishing at the pickup and then reaching GolemPlace, and the pickup is
			// left at level 0.
			string dropped = play.Run(Click("GolemPickup"), "frames 150", Click("GolemPickup"), "click iUI/root/UI/btn_drop", "frames 100");
			Assert.Contains("unitfinished:Golem:GolemPickup(1):4\nunitreached:Golem:GolemPlace(1):2", dropped);
			Assert.Equal(0, BuildingsController.instance.GetBuilding(typeof(GolemPickup)).Level);
			// Taken to GolemTarget, the stone raises the target to level 1, and the golem no
			// longer holds a pickup.
			string carried = play.Run(Click("GolemPickup"), "frames 150", Click("GolemTarget"), "frames 200", "show Level/Buildings/GolemTarget/Level1");
			Assert.Contains("unitreached:Golem:GolemTarget(0):5", carried);
			Assert.Contains("Level/Buildings/GolemTarget/Level1: active", carried);
			Assert.Null(((Golem)UnitsController.instance.GetAllUnits(UnitType.golem)[0]).Pickup);
			// restree is out of reach until the golem is at GolemBridge. After that a worker
			// reaches restree.
			string bridge = play.Run(Click("restree"), "show InfoPanel", Click("GolemBridge"), "frames 200", Click("restree"), "frames 200");
			Assert.Contains("/InfoPanel/Header: There is no path to this place.", bridge);
			Assert.Contains("unitfinished:Golem:GolemBridge(1):7", bridge);
			Assert.Contains("unitfinished:Worker:restree(0):8", bridge);
			// btn_return sends the golem from the bridge back to GolemPlace.
			string back = play.Run(Click("GolemBridge"), "click iUI/root/UI/btn_return", "frames 100");
			Assert.Contains("unitreached:Golem:GolemPlace(1):2", back);
			Assert.DoesNotContain("Exception", dropped + carried + bridge + back);
		}

		[Fact]
		public void TheGolemWorksOnlyOnceUpgradedWithItsAmulet()
		{
			var play = Level(13);
			// In level 13, golembeast is refused until GolemPlace is upgraded, which uses up the
			// amulet. Even then bigrock is refused while golembeast is done.
			string refused = play.Run(Click("golembeast"), "show InfoPanel");
			Assert.Contains("/InfoPanel/Header: The golem needs its amulet first.", refused);
			string upgraded = play.Run(Click("GolemPlace"), "frames 150", Click("bigrock"), "show InfoPanel", Click("golembeast"), "frames 200");
			Assert.Contains("unitfinished:Worker:GolemPlace(2):2", upgraded);
			Assert.Contains("/InfoPanel/Header: The golem cannot do this yet.", upgraded);
			Assert.Contains("unitfinished:Golem:golembeast(0):3", upgraded);
			Assert.Null(Inventory.instance.Get("amulet"));
			Assert.DoesNotContain("Exception", upgraded);
		}

		[Fact]
		public void TheBossesPatrolTheirLoopsAndTheMinibossFallsIntoThePit()
		{
			var play = Level(14);
			// While the bosses patrol, the ResGen is blocked and the laboratory's Level1 stays
			// inactive.
			string patrol = play.Run("frames 200", "show Level/Buildings/Laboratory/Level1");
			Assert.True(BuildingsController.instance.GetBuilding(typeof(ResGen)).Blocked);
			Assert.Contains("Level/Buildings/Laboratory/Level1: inactive", patrol);
			// Two clicks on the hole, 120 frames apart, are expected to bring the miniboss to its
			// Level1.
			string fell = play.Run(Click("l26_hole"), "frames 120", Click("l26_hole"), "frames 400", "show Level/Buildings/l26_miniboss/Level1");
			Assert.Contains("Level/Buildings/l26_miniboss/Level1: active", fell);
			Assert.DoesNotContain("Exception", patrol + fell);
		}

		[Fact]
		public void ScriptedUnitsWalkWhereTheLevelSendsThemAndTheWagonTravelsOnceRepaired()
		{
			var play = Level(16);
			// All 11 scripted units other than the wagon are expected on the way point given by
			// Goto in their level params.
			var walkers = BuildingsController.instance.Buildings.OfType<UnitComponent>().Where(u => !(u is NeutralWagon)).ToArray();
			Assert.Equal(11, walkers.Length);
			Assert.All(walkers, u => Assert.Equal(u.building.LevelParams[0].Goto, u.ConnectedPoint.Index));
			string repaired = play.Run(Click("NeutralWagon"), "frames 80", Click("NeutralWagon"), "frames 80");
			Assert.Contains("unitfinished:Worker:NeutralWagon(2):2", repaired);
			// The second wagon place is clicked directly with a null argument. The repaired wagon
			// then ends on point 4 and the output reports stop.
			BuildingsController.instance.GetBuildings(typeof(NeutralWagonPlace), 0)[1].BuildingClick(null);
			string won = play.Run("frames 200");
			Assert.Equal(4, BuildingsController.instance.GetBuilding(typeof(NeutralWagon)).ConnectedPoint.Index);
			Assert.Contains("stop", won);
			Assert.DoesNotContain("Exception", repaired + won);
		}
	}
}
