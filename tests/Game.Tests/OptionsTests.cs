/*
 * Starts the game on a chosen desktop size, changes settings in the options window and checks
 * where they end up: config's static fields, the Screen values and the root attributes of
 * users.xml. Start reruns config's static initializer so each run begins from its defaults. A
 * second Play on the same profile folder stands for a new launch that reads the saved options
 * back. Each finally undoes the screen values Start set.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OptionsTests
	{
		// A start on a desktop of the given size, in full screen as a fresh machine has it.
		static Play Start(bool newProfile, int width, int height)
		{
			typeof(config).TypeInitializer.Invoke(null, null); // a new run starts from config's defaults
			Screen.width = width; Screen.height = height; Screen.fullScreen = true;
			return new Play(newProfile, "GameModes.showLogo=false");
		}

		[Fact]
		public void OkKeepsTheOptionsInUsersXmlAndANewRunReadsThemBack()
		{
			try
			{
				var play = Start(true, 1920, 1080);
				play.Run(ProfileTests.FirstPlayer);
				string ok = play.Run("call MenuController.btnOptions", "frames 20", "call windowOptions.setMusicVolume 30",
					"call windowOptions.setSFXVolume 40", "call windowOptions.setVoiceVolume 50", "call windowOptions.setFullscreen false",
					"call windowOptions.setCustomCursor true", "call windowOptions.setShowIntro false", "frames 5", "call windowOptions.Ok", "frames 20",
					"call MenuController.btnOptions", "frames 20", "call windowOptions.Credits", "frames 20", "show windowCredits/window");
				Assert.Contains("windowCredits/window: active", ok);
				// vS, vM and vV hold the sound, music and voice volumes, 40, 30 and 50 here;
				// switches are written as 1 or 0.
				Assert.Contains("<UserList active=\"1\" vS=\"40\" vM=\"30\" vV=\"50\" CustomCursor=\"1\" FullScreen=\"0\" showIntro=\"0\">", ProfileTests.Users());
				// The tutorial's switch is the profile's: the map's opening saves it.
				ok += play.Run("call windowCredits.Ok", "frames 20", "call windowOptions.setShowTutorial true", "call windowOptions.Ok", "frames 20",
					"call MenuController.btnPlay", "frames 20", "call windowMode.setNormal true", "call windowMode.Ok", "frames 40");

				// Passing false keeps the first run's profile folder, so this start reads the
				// users.xml written above.
				var again = Start(false, 1920, 1080);
				string second = again.Run("frames 100", "show MenuController");
				Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Alice", second);
				Assert.Equal(new[] { 40, 30, 50 }, new[] { config.volSnd, config.volMuz, config.volVoi });
				Assert.True(config.CustomCursor && !config.showIntro && !config.FullScreen && Tutorial.instance.dontShowAgain);
				// Windowed on a 1920 × 1080 desktop, the game comes back at 1366 × 768.
				Assert.Equal("1366x768 False", Screen.width + "x" + Screen.height + " " + Screen.fullScreen);
				Assert.DoesNotContain("Exception", ok + second);
			}
			finally { Screen.width = 1024; Screen.height = 768; Screen.fullScreen = false; }
		}

		// On a desktop no larger than the window, windowed mode is refused; Cancel then still restores what was there, in users.xml too.
		[Fact]
		public void CancelRestoresTheOptionsAfterARefusedWindowedMode()
		{
			try
			{
				var play = Start(true, 1024, 768);
				play.Run(ProfileTests.FirstPlayer);
				string refused = play.Run("call MenuController.btnOptions", "frames 20", "call windowOptions.setMusicVolume 10",
					"call windowOptions.setShowTutorial true", "call windowOptions.setFullscreen false", "frames 5", "show iUI");
				Assert.Contains("notification/txt: This screen resolution is not supported.", refused);
				// The refusal leaves full screen on.
				Assert.True(Screen.fullScreen);
				play.Run("call windowOptions.Cancel", "frames 20");
				// 60 is the music volume from config's defaults that Start restored; Cancel undid
				// the 10 both in config and in users.xml.
				Assert.Equal(60, config.volMuz);
				Assert.False(Tutorial.instance.dontShowAgain);
				Assert.Contains("vM=\"60\"", ProfileTests.Users());
			}
			finally { Screen.fullScreen = false; }
		}
	}
}
