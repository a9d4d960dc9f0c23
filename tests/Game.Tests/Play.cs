using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// A started game: the host's scene and frame loop, with a profile folder of its own; what it prints is kept.
	public class Play
	{
		public readonly StringWriter output = new StringWriter();
		public readonly Program program;

		// A fresh, empty profile folder (the user's application-data folder) for the next start.
		public static string NewProfile()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			return dir;
		}

		public Play(params string[] settings) : this(true, settings) { }

		public Play(bool newProfile, params string[] settings)
		{
			if (newProfile) NewProfile();
			Debug.output = output;
			GameScene.Build(settings);
			program = new Program(output);
			program.Frames(1);
		}

		// From the start: the first profile, then Play with the normal difficulty, which opens the map.
		public static readonly string[] ToMap = { "frames 100", "type Alice", "call windowNewPlayer.Ok", "frames 20", "call MenuController.btnPlay",
			"frames 20", "call windowMode.setNormal true", "call windowMode.Ok", "frames 40" };

		int mark;

		// A copy of Assets/ in a temp folder, which the game reads and writes from then on (for tests that write files).
		public static string CopyAssets()
		{
			string assets = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			foreach (var f in Directory.GetFiles(Application.dataPath, "*", SearchOption.AllDirectories))
			{
				string to = assets + f.Substring(Application.dataPath.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			Application.dataPath = assets;
			return assets;
		}

		public string Run(string[] first, params string[] more) { return Run(first.Concat(more).ToArray()); }

		// Runs the host's commands and returns what was printed since the last call (the first call: since the start).
		public string Run(params string[] commands)
		{
			foreach (var c in commands) program.Run(c);
			string all = output.ToString(), since = all.Substring(mark);
			mark = all.Length;
			return since;
		}
	}
}
