using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CloudFolder;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The editor's cloud folder tab (F12 on the main menu, "dropbox") against the local stand-in of the service,
	// syncing a data folder of the test's own with the team folder's "Game".
	public class DropboxTests : IDisposable
	{
		/// <summary>
		/// A new GUID for each test instance, so no two tests share a folder tree.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), "cloudfolder-" + Guid.NewGuid().ToString("N"));
		readonly Server server;
		Play play;

		public DropboxTests()
		{
			Directory.CreateDirectory(Local(""));
			Directory.CreateDirectory(Cloud(""));
			// A second team folder puts two entries in the folder list, so Connect can wait until
			// both Game and Other are drawn before it picks Game.
			Directory.CreateDirectory(Path.Combine(root, "cloud", "Other"));
			server = new Server(Path.Combine(root, "cloud"));
			foreach (var h in Server.HostNames) WWW.hosts[h] = server.address;
		}

		public void Dispose() { server.Dispose(); WWW.hosts.Clear(); Directory.Delete(root, true); }

		string Local(string f) { return Path.Combine(root, "Assets", "StreamingAssets", f); }
		string Cloud(string f) { return Path.Combine(root, "cloud", "Game", f); }

		// A fresh start (a first profile) with a data folder of the test's own; a start again keeps the game's, as its sync
		// starts at once.
		void Start(bool again = false)
		{
			play = new Play(!again, "GameModes.showLogo=false", "GameModes.EditorDisabled=false");
			if (!again) Application.dataPath = Path.Combine(root, "Assets");
			play.Run("frames 60");
			if (!again) play.Run("type Alice", "call windowNewPlayer.Ok", "frames 20");
			play.Run("key F12", "gui dropbox");
		}

		// Runs frames until the condition holds: the service answers in the background.
		void Until(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			// Runs one frame per pass and then rechecks, giving up after 60 seconds of wall time.
			// On failure the final assert prints the whole output.
			do play.Run("frames 1"); while (!done() && clock.ElapsedMilliseconds < 60000);
			Assert.True(done(), play.output.ToString());
		}

		/// <summary>
		/// Counts the buttons drawn this frame with exactly this label, so a label shown on two
		/// rows counts 2.
		/// </summary>
		static int Drawn(string text) { return GUI.drawn.Count(t => t == "button: " + text); }

		// Upload and delete act only while left Ctrl is held in the frame of the click.
		void Click(string button, bool ctrl = false)
		{
			// "no button" in the output means the label was not drawn, so the click missed.
			Assert.DoesNotContain("no button", play.Run((ctrl ? "key LeftControl gui " : "gui ") + button));
		}

		void Connect()
		{
			// The paste token button reads the clipboard, so the server's token is put there
			// first.
			GUIUtility.systemCopyBuffer = server.token;
			Click("paste token");
			Until(() => Drawn("Game") == 1 && Drawn("Other") == 1);
			Click("Game");
			Until(() => Drawn("Change game folder") == 1);
		}

		void Clean()
		{
			Assert.DoesNotContain("Exception", play.output.ToString());
			Assert.DoesNotContain("Error while", play.output.ToString());
		}

		void Both(string f, string text) { File.WriteAllText(Local(f), text); File.WriteAllText(Cloud(f), text); }

		[Fact]
		public void ConnectsWithAPastedTokenAndAgainWithTheSavedOne()
		{
			Start();
			GUIUtility.systemCopyBuffer = "not-the-token";
			Click("paste token");
			Until(() => Drawn("paste token") == 1);
			Click("Get token");
			Click("ok");
			Until(() => Drawn("paste token") == 1);
			// A wrong token must be refused with 401 invalid_grant, and nothing is saved as the
			// access token.
			string refused = play.output.ToString();
			Assert.Contains("401", refused);
			Assert.Contains("invalid_grant", refused);
			Assert.Equal("", PlayerPrefs.GetString("dropboxaccesstoken"));

			// The sign-in code typed into the tab's field.
			Click("Get token");
			// After typing server.code into the field and pressing ok, the saved access token is
			// expected to equal server.token.
			Assert.Contains("  field: " + server.code, play.Run("type " + server.code, "show gui"));
			Click("ok");
			Until(() => Drawn("Game") == 1);
			Click("Game");
			Until(() => Drawn("Change game folder") == 1);
			Assert.Contains("  box: Dropbox connected", play.Run("show gui"));
			Assert.Equal(server.token, PlayerPrefs.GetString("dropboxaccesstoken"));
			// The chosen folder is saved as its path in the team space, /Team/Game.
			Assert.Equal("/Team/Game", PlayerPrefs.GetString("dropboxgamefolder"));
			// A restart with no token pasted still reaches the connected view, so the saved token
			// and folder are reused.
			Start(true);
			Until(() => Drawn("Change game folder") == 1);
			Clean();
		}

		[Fact]
		public void CloudChangesReachTheDataFolder()
		{
			Both("1-deleted.txt", "old");
			Both("3-changed.txt", "old");
			// One byte over 4 MiB and equal on both sides. With three changed files only two ↓
			// buttons and one x are expected, so this file must not be listed.
			Both("4-same.bin", new string('x', 4 * 1024 * 1024 + 1));
			Start();
			Connect();
			File.Delete(Cloud("1-deleted.txt"));
			File.WriteAllText(Cloud("2-added.txt"), "new");
			File.WriteAllText(Cloud("3-changed.txt"), "new");
			Until(() => Drawn("↓") == 2);
			// Deleting needs left Ctrl. The file removed in the cloud gets x, while the added and
			// changed files get ↓.
			Click("x", true);
			Click("↓");
			Click("↓");
			Until(() => !File.Exists(Local("1-deleted.txt")) && File.Exists(Local("2-added.txt")) && File.ReadAllText(Local("3-changed.txt")) == "new");
			Assert.Equal("new", File.ReadAllText(Local("2-added.txt")));
			Clean();
		}

		[Fact]
		public void DataFolderChangesReachTheCloud()
		{
			Both("1-deleted.txt", "old");
			Both("3-changed.txt", "old");
			Start();
			Connect();
			File.Delete(Local("1-deleted.txt"));
			File.WriteAllText(Local("2-added.txt"), "new");
			File.WriteAllText(Local("3-changed.txt"), "new");
			Click("Change game folder");
			Until(() => Drawn("Game") == 1);
			Click("Game");
			// Picking the folder again rebuilds the list. Here ↑ and x are clicked with Ctrl held,
			// so the data folder's state is pushed to the cloud.
			Until(() => Drawn("↓") == 2);
			Click("x", true);
			Click("↑", true);
			Click("↑", true);
			Until(() => !File.Exists(Cloud("1-deleted.txt")) && File.Exists(Cloud("2-added.txt")) && File.ReadAllText(Cloud("3-changed.txt")) == "new");
			Assert.Equal("new", File.ReadAllText(Cloud("2-added.txt")));
			Clean();
		}

		[Fact]
		public void AFolderRowSyncsEverythingInside()
		{
			Directory.CreateDirectory(Cloud("sub/deep"));
			File.WriteAllText(Cloud("sub/a.txt"), "a");
			File.WriteAllText(Cloud("sub/deep/b.txt"), "b");
			Start();
			Connect();
			// The sub folder is one row, so a single ↓ fetches both nested files.
			Click("↓");
			Until(() => File.Exists(Local("sub/a.txt")) && File.Exists(Local("sub/deep/b.txt")));
			// x on the folder row deletes the folder's files on both sides, as the wait below
			// checks.
			Click("x", true);
			Until(() => !File.Exists(Local("sub/a.txt")) && !File.Exists(Local("sub/deep/b.txt")) && !File.Exists(Cloud("sub/a.txt")) && !File.Exists(Cloud("sub/deep/b.txt")));
			Clean();
		}
	}
}
