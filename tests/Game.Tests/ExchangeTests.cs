/*
 * Checks two buildings of level 23, opened through BonusTests.Open. In the market, the first
 * option exchanges and the second is refused for lack of resources. The hideout takes in the only
 * worker and lets it out again.
 */
using Xunit;

namespace Game.Tests
{
	// Level 23: a market that exchanges resources and a hideout that takes the workers in.
	public class ExchangeTests
	{
		const string Market = "click Level/Buildings/l23_market/_colliders/c0", Hideout = "click Level/Buildings/l23_hideout/_colliders/c0";

		[Fact]
		public void TheMarketExchangesWhatIsPaidAndRefusesWhatIsNot()
		{
			string shown;
			var play = BonusTests.Open(23, out shown);
			string done = play.Run(Market, "click iUI/root/UIPanel/btn0", "frames 200", "show iUI");
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 2", done);
			Assert.Contains("/iUI/root/upperPanel/panel/r2: 3", done);
			string refused = play.Run(Market, "click iUI/root/UIPanel/btn1", "show InfoPanel", "show iUI");
			// The refused exchange leaves everything as it was: r1 stays 2 and the worker stays
			// free.
			Assert.Contains("/InfoPanel/Header: Not enough resources:", refused);
			Assert.Contains("/iUI/root/upperPanel/panel/r1: 2", refused);
			Assert.Contains("workers: 1/1", refused);
			Assert.DoesNotContain("Exception", shown + done + refused);
		}

		[Fact]
		public void TheHideoutTakesTheWorkersInAndReleasesThem()
		{
			string shown;
			var play = BonusTests.Open(23, out shown);
			string hidden = play.Run(Hideout, "frames 100", "show iUI");
			Assert.Contains("workers: 0/1", hidden);
			var hideout = (BuildingComponent)UnityEngine.GameObject.Find("Level/Buildings/l23_hideout").GetComponent(typeof(BuildingComponent));
			// Taking the worker in puts the hideout at level 1, and its panel then shows btn1 but
			// not btn2.
			Assert.Equal(1, hideout.Level);
			string panel = play.Run(Hideout, "show iUI/root/UIPanel/btn1", "show iUI/root/UIPanel/btn2");
			Assert.Contains("iUI/root/UIPanel/btn1: active", panel);
			Assert.Contains("iUI/root/UIPanel/btn2: inactive", panel);
			string released = play.Run("click iUI/root/UIPanel/btn0", "frames 100", "show iUI");
			Assert.Contains("workers: 1/1", released);
		}
	}
}
