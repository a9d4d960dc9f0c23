/*
 * Drives level 25 through scripted play: each test calls BonusTests.Open, which returns a runner
 * and the text printed while loading. Each test then sends click, call, frames and show commands
 * through play.Run. The checks cover both the returned text and the live Inventory, CraftingPanel
 * and MultyItemPanel instances. The tests share no fields, and each one opens the level itself.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
	// Level 25: a chest that gives items, a gate that needs one, a recipe and a combo item to craft and Tillian's house.
	public class ItemTests
	{
		/// <summary>
		/// Chest, Gate and House are complete click commands. Card and Part are bare object paths,
		/// prefixed with "show " or "call ..." where used.
		/// </summary>
		const string Chest = "click Level/Buildings/l22_chest/_colliders/c0", Gate = "click Level/Buildings/l22_gate/_colliders/c0",
			House = "click Level/Buildings/l22_alchemy/_colliders/c0",
			Card = "iUI/root/MultyItemPanel/multyItem(Clone)", Part = "iUI/root/CraftingPanel/craftingItem(Clone)/Container/ribbon/items/part1/on";

		[Fact]
		public void AGivenItemFliesToTheInventoryAndOpensTheGateThatNeedsIt()
		{
			string shown;
			var play = BonusTests.Open(25, out shown);
			Assert.Contains("tasks/prefabTask(Clone): Craft a sword", play.Run("show iUI/root/upperPanel/panel/tasksBar"));
			// The gate is clicked while no item is owned yet, so it answers with the info panel
			// instead of opening.
			string refused = play.Run(Gate, "show InfoPanel");
			Assert.Contains("/InfoPanel/Header: An item is needed:", refused);
			Assert.Contains("/InfoPanel/Desc: <sprite=45>", refused);
			// Both extra chest buttons must be active, since the other tests pick btn1 and btn2.
			string panel = play.Run(Chest, "show iUI/root/UIPanel/btn1", "show iUI/root/UIPanel/btn2");
			Assert.Contains("iUI/root/UIPanel/btn1: active", panel);
			Assert.Contains("iUI/root/UIPanel/btn2: active", panel);
			play.Run("click iUI/root/UIPanel/btn0", "frames 200");
			// Taking the btn0 reward leaves exactly three items in the inventory.
			Assert.Equal(3, Inventory.instance.GetItemsCount());
			string open = play.Run(Gate, "frames 150", "show Level/Buildings/l22_gate");
			Assert.Contains("nothing at Level/Buildings/l22_gate", open);
			// Once the gate is gone, the crowbar must be gone from the inventory as well.
			Assert.Null(Inventory.instance.Get("crowbar"));
			Assert.DoesNotContain("Exception", shown + refused + panel + open);
		}

		[Fact]
		public void APartCollectedFromADropCompletesTheRecipeThatIsCraftedIntoTheInventory()
		{
			string shown;
			var play = BonusTests.Open(25, out shown);
			string combo = play.Run("call MultyItemPanel.ShowInfo iUI/root/MultyItemPanel/multyItem(Clone)", "show iUI/root/inventory/InfoItemCrafted");
			Assert.Contains("InfoItemCrafted/txt: Collect all the parts: Amulet", combo);
			play.Run("call craftingItem.OnClick", "frames 60");
			string recipe = play.Run("call CraftingPanel.ShowInfo iUI/root/CraftingPanel/craftingItem(Clone)", "show iUI/root/inventory/InfoItemCrafted");
			Assert.Contains("InfoItemCrafted/txt: Craft Sword", recipe);
			Assert.Single(CraftingPanel.instance.CraftingItems);
			string collected = play.Run(Chest, "click iUI/root/UIPanel/btn1", "frames 200", "show " + Part);
			Assert.Contains(Part + ": active", collected);
			// The blade from btn1 lands on the recipe's part slot rather than in the inventory.
			Assert.Null(Inventory.instance.Get("blade"));
			string crafted = play.Run("call craftingItem.OnClick", "frames 200", "show windowWinner/window");
			Assert.NotNull(Inventory.instance.Get("sword"));
			Assert.Contains("windowWinner/window: active", crafted);
		}

		[Fact]
		public void ComboPartsFlyToTheirCardWhichCraftsTheComboItemOnceComplete()
		{
			string shown;
			var play = BonusTests.Open(25, out shown);
			MultyItem card = MultyItemPanel.instance.MultyItems[0];
			// Rewards btn2 and btn0 fill only the first part, so the Craft call here should change
			// nothing.
			string refused = play.Run(Chest, "click iUI/root/UIPanel/btn2", "frames 200", Chest, "click iUI/root/UIPanel/btn0", "frames 200",
				"call MultyItemPanel.Craft " + Card, "frames 200", "show " + Card);
			Assert.Equal(new[] { true, false }, card.Collected);
			Assert.Contains(Card + ": active", refused);
			Assert.Null(Inventory.instance.Get("amulet"));
			// Opening the gate supplies the card's second part.
			play.Run(Gate, "frames 200");
			Assert.True(card.CollectedAll);
			// The playing fx particle system under the card's frame marks it as ready to craft.
			Assert.True(((UnityEngine.ParticleSystem)card.T.FindChild("frame/fx").GetComponent(typeof(UnityEngine.ParticleSystem))).isPlaying);
			string crafted = play.Run("call MultyItemPanel.Craft " + Card, "frames 200", "show " + Card);
			Assert.Contains("nothing at " + Card, crafted);
			Assert.NotNull(Inventory.instance.Get("amulet"));
			// Crafting consumes both parts, so neither remains in the inventory.
			Assert.Null(Inventory.instance.Get("gem"));
			Assert.Null(Inventory.instance.Get("chain"));
			Assert.DoesNotContain("Exception", shown + refused + crafted);
		}

		[Fact]
		public void TillianHouseCraftsItsRecipeOnceRepaired()
		{
			string shown;
			var play = BonusTests.Open(25, out shown);
			// Clicked right away, the house is still being repaired and its UI stays inactive.
			string repairing = play.Run(House, "show Level/Buildings/l22_alchemy/UI");
			Assert.Contains("l22_alchemy/UI: inactive", repairing);
			// After 150 frames a background click dismisses what is open, and the house then shows
			// its UI.
			string open = play.Run("frames 150", "click Level/Background", House, "show Level/Buildings/l22_alchemy/UI");
			Assert.Contains("l22_alchemy/UI: active", open);
			play.Run("click Level/Buildings/l22_alchemy/UI/potion", "frames 300");
			Assert.NotNull(Inventory.instance.Get("potion"));
			Assert.Null(Inventory.instance.Get("herb"));
			Assert.Null(Inventory.instance.Get("water"));
		}

		[Fact]
		public void TillianHouseBuiltFromTheStartWithBothIngredientsAtHandStartsWithoutAnError()
		{
			string shown;
			BonusTests.Open(25, out shown, () =>
			{
				// Rewrites the copied level XML so the house carries level="1" from the start.
				string level = Path.Combine(Play.CopyAssets(), "StreamingAssets/Levels/el8level25.xml");
				File.WriteAllText(level, File.ReadAllText(level).Replace("name=\"l22_alchemy\" point", "name=\"l22_alchemy\" level=\"1\" point"));
			});
			Assert.DoesNotContain("Exception", shown);
		}
	}
}
