using System;
using System.IO;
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

		int mark;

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
