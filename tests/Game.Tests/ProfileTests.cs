/*
 * Creates, chooses and deletes players through the profiles and new-player windows. It checks the
 * list, the menu's name label and users.xml in the persistent data folder. FirstPlayer takes a new
 * start to a first profile, and Users reads the saved file back. Each test makes its own Play and
 * so gets an empty profile folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ProfileTests
	{
		/// <summary>
		/// A hundred frames bring up the new-player window that an empty profile folder opens on.
		/// </summary>
		internal static readonly string[] FirstPlayer = { "frames 100", "type Alice", "call windowNewPlayer.Ok", "frames 20" };
		internal static string Users() { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "users.xml")); }
		/// <summary>
		/// Every player's list entry is a clone with this name; with two entries, a click on this
		/// path chooses the first player made, as the asserts below show.
		/// </summary>
		const string List = "windowProfiles/window/content/up/List/UserInfo(Clone)";

		[Fact]
		public void PlayersAreAddedChosenAndDeletedInTheProfilesWindow()
		{
			var play = new Play("GameModes.showLogo=false");
			play.Run(FirstPlayer);
			string list = play.Run("call MenuController.btnProfile", "frames 20", "call windowProfiles.Add", "frames 20",
				"type Bob", "call windowNewPlayer.Ok", "frames 20", "show windowProfiles/window");
			Assert.Contains(List + "/Label: Alice", list);
			Assert.Contains(List + "/Label: Bob", list);

			// Select makes the clicked entry the current player and saves it with active set.
			string chosen = play.Run("click " + List, "call windowProfiles.Select", "frames 20", "show MenuController");
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Alice", chosen);
			Assert.Contains("active=\"1\"", Users());

			// The current player is removed only on windowAreYouDel's Ok; the remaining one then
			// shows on the menu.
			string deleted = play.Run("call MenuController.btnProfile", "frames 20", "call windowProfiles.Delete", "frames 20",
				"show windowAreYouDel/window", "call windowAreYouDel.Ok", "frames 20", "show windowAreYouDel/window", "show windowProfiles/window",
				"call windowProfiles.Close", "frames 20", "show MenuController");
			Assert.Contains("windowAreYouDel/window: active", deleted);
			Assert.Contains("windowAreYouDel/window: inactive", deleted);
			Assert.DoesNotContain("Label: Alice", deleted);
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Bob", deleted);
			Assert.DoesNotContain(">Alice<", Users());
			Assert.DoesNotContain("Exception", chosen + deleted);
		}

		[Fact]
		public void BlankOrTakenNamesAddNobodyAndTheLastPlayerStays()
		{
			var play = new Play("GameModes.showLogo=false");
			// "type" with no text leaves the name empty; Ok then only shows a notice, and the
			// window stays open.
			string blank = play.Run("frames 100", "type", "call windowNewPlayer.Ok", "frames 2", "show iUI", "show windowNewPlayer/window");
			Assert.Contains("/iUI/root/notification/txt: Please enter a name.", blank);
			Assert.Contains("windowNewPlayer/window: active", blank);
			Assert.DoesNotContain("<user", Users());

			play.Run("type Alice", "call windowNewPlayer.Ok", "frames 20");
			// With a single player, Delete shows a notice and never opens the question window.
			string last = play.Run("call MenuController.btnProfile", "frames 20", "call windowProfiles.Delete", "frames 20",
				"show iUI", "show windowAreYouDel/window");
			Assert.Contains("notification/txt: The last player cannot be deleted.", last);
			Assert.Contains("windowAreYouDel/window: inactive", last);

			// The first name typed in capitals counts as taken, so names are compared without
			// regard to case; Cancel then leaves one entry.
			string taken = play.Run("call windowProfiles.Add", "frames 20", "type ALICE", "call windowNewPlayer.Ok", "frames 2",
				"show iUI", "show windowNewPlayer/window", "call windowNewPlayer.Cancel", "frames 20", "show windowProfiles/window");
			Assert.Contains("notification/txt: A player with this name already exists.", taken);
			Assert.Contains("windowNewPlayer/window: active", taken);
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(taken, "Label: "));
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(Users(), "<user "));
		}

		[Fact]
		public void ChoosingAPlayerLoadsThatPlayersProgress()
		{
			var play = new Play("GameModes.showLogo=false");
			play.Run(FirstPlayer);
			play.Run("call MenuController.btnProfile", "frames 20", "call windowProfiles.Add", "frames 20", "type Bob", "call windowNewPlayer.Ok",
				"call windowProfiles.Close", "frames 20", "call MenuController.btnOptions", "frames 20", "call windowOptions.GameMode",
				"call windowMode.setSetHard true", "call windowMode.Ok", "call windowOptions.Ok", "frames 20");
			Assert.Equal(2, iUI.instance.Difficult);
			string alice = play.Run("call MenuController.btnProfile", "frames 20",
				"click " + List, "call windowProfiles.Select", "frames 20", "show MenuController");
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Alice", alice);
			// Choosing the first player loads that profile's own value, -1, since that player
			// never chose a difficulty here.
			Assert.Equal(-1, iUI.instance.Difficult);
		}
	}
}
