using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The designers' bake tools, from the level editor (F12 in a level where the editor is allowed). They write into
	// a copy of Assets/, made at the start of each test.
	public class BakeToolsTests
	{
		string assets;

		Play Start()
		{
			var play = new Play("GameModes.showLogo=false", "GameModes.EditorDisabled=false");
			assets = Play.CopyAssets();
			return play;
		}

		// Level 1 from the map, with the editor switched on.
		static string Editor(Play play)
		{
			return play.Run(Play.ToMap, "click MapController/back/art/buttons/buttons/btn_1", "frames 20",
				"call IntroController.btnSkip", "frames 80", "call windowBriffing.Ok", "frames 20", "key F12");
		}

		string Streaming(string path) { return Path.Combine(assets, "StreamingAssets/" + path); }

		static Texture2D Image(string file, int width, int height)
		{
			var t = new Texture2D(1, 1);
			Assert.True(t.LoadImage(File.ReadAllBytes(file)));
			Assert.Equal(width, t.width);
			Assert.Equal(height, t.height);
			return t;
		}

		static void Near(Color32 expected, Color actual)
		{
			Color32 a = actual;
			Assert.True(Math.Abs(a.r - expected.r) <= 3 && Math.Abs(a.g - expected.g) <= 3 && Math.Abs(a.b - expected.b) <= 3, "expected " + expected + ", was " + a);
		}

		[Fact]
		public void ExportBackgroundsWithPathBakesTheLevelsWithARoadThroughLevelSixty()
		{
			var play = Start();
			Editor(play);
			// Each level takes three frames.
			string run = play.Run("gui ExportBackgroundsWithPath", "frames " + (3 * 60 + 1));
			// Level 19 has a road; level 2 has none, and level 1's road is drawn only after the bake has read it.
			Image(Streaming("Backgrounds/bg/el8level19.jpg"), 1920, 1080);
			Assert.False(File.Exists(Streaming("Backgrounds/bg/el8level2.jpg")));
			Assert.Contains("SaveTexturePath: no road texture in this level", run);
			Assert.Contains("export: el8level59", run);
			Assert.Contains("finish", run);
			Assert.DoesNotContain("NullReferenceException", run);
			Assert.DoesNotContain("FileNotFoundException", run);
			// Every shipped level's background (its "back") has the size the bake takes.
			foreach (var level in Directory.GetFiles(Streaming("Levels"), "el8level*.xml").Where(f => !f.EndsWith("_env.xml")))
			{
				var xml = new System.Xml.XmlDocument();
				xml.Load(level);
				string back = xml.SelectSingleNode("level/settings/@back").Value;
				Assert.Equal(1920 * 1080, GameController.instance.LoadBackGroundTexture(back).texture.GetPixels().Length);
			}
		}

		// The road mask is blurred by the level's road setting (ground:4:2), scaled to the background's 1920x1080, and
		// the road texture is laid where it lies; the next load of the level takes that baked background.
		[Fact]
		public void SaveTexturePathLaysTheRoadWhereTheBlurredMaskLiesAndTheNextLoadUsesIt()
		{
			var play = Start();
			Editor(play);
			var mask = new Texture2D(1024, 768);
			for (int y = 0; y < 768; y++)
				for (int x = 0; x < 1024; x++) mask.SetPixel(x, y, x >= 412 && x < 612 ? Color.white : Color.black);
			GameController.instance.UpdateTexturePath(mask);
			var blurred = (Texture2D)GameController.instance.BackgroundImage.renderer.material.GetTexture("_FilTex");
			float[] edge = { 0, 0.2f, 0.4f, 0.6f, 0.8f, 1 };
			for (int i = 0; i < edge.Length; i++) Assert.Equal(edge[i], blurred.GetPixel(409 + i, 300).r, 3);

			play.Run("gui SaveTexturePath", "frames 2");
			Color32 road = new Color32(150, 110, 61, 255), grass = new Color32(90, 140, 69, 255);
			var baked = Image(Streaming("Backgrounds/bg/el8level1.jpg"), 1920, 1080);
			Near(road, baked.GetPixel(960, 540));
			Near(grass, baked.GetPixel(100, 540));

			GameController.instance.LevelName = "el8level1";
			play.Run("call XmlController.LevelLoad", "frames 2");
			var shown = ((SpriteRenderer)GameController.instance.BackgroundImage.GetComponent(typeof(SpriteRenderer))).sprite.texture;
			Near(road, shown.GetPixel(960, 540));
			Near(grass, shown.GetPixel(1800, 540));
		}

		// The layout shots of the sixty levels (the ten bonus ones too), each loaded with its buildings, and no background baked.
		[Fact]
		public void AllLevelLoadFastTakesTheLayoutShotOfEachLevelWithItsBuildings()
		{
			var play = Start();
			Editor(play);
			play.Run("gui AllLevelLoadFast", "frames " + (60 * 82));
			Assert.Equal("el8level60", GameController.instance.LevelName);
			Assert.Equal(2, BuildingsController.instance.Buildings.Length);
			foreach (int level in new[] { 1, 19, 60 }) Image(Streaming("Layouts/Game/el8level" + level + ".jpg"), 1024, 768);
			Assert.False(File.Exists(Streaming("Layouts/Game/el8level61.jpg")));
			Assert.False(File.Exists(Streaming("Backgrounds/bg/el8level19.jpg")));
		}

		// "Path only": level 19's roads (its road setting ground:6:3) are baked into its background, no building is loaded.
		[Fact]
		public void MakeLayoutsWithPathOnlyBakesLevel19sBackgroundWithoutBuildings()
		{
			var play = Start();
			Editor(play);
			play.Run("gui Path only", "gui MakeLayouts", "frames 90");
			Assert.Equal(6, EditorController.instance.TexturePathThikness);
			Assert.Equal(3, EditorController.instance.TexturePathBlur);
			Assert.Empty(BuildingsController.instance.Buildings);
			Near(new Color32(110, 130, 79, 255), Image(Streaming("Backgrounds/bg/el8level19.jpg"), 1920, 1080).GetPixel(960, 540));
			Assert.False(Directory.Exists(Streaming("Layouts")));
		}

		// A level whose background is already baked: the load paints no road, and the editor's lines draw its eleven roads;
		// the shot is the camera's size; SaveTexturePath bakes nothing.
		[Fact]
		public void LinesDrawTheRoadsOfABakedLevelAndTakeItsShot()
		{
			var play = Start();
			File.Copy(Streaming("Backgrounds/el8level1.jpg"), Streaming("Backgrounds/bg/el8level1.jpg"));
			Editor(play);
			Assert.Contains("SaveTexturePath: no road texture in this level", play.Run("gui SaveTexturePath", "frames 2"));
			play.Run("gui EditWayPoints", "frames 1");
			Assert.Equal(11, WayPointsController.instance.roadPath.Length);
			string shot = Path.Combine(assets, "shot.jpg");
			Assert.DoesNotContain("Exception", play.Run("call lines.TakeScreenshot " + shot, "frames 1"));
			Image(shot, 1024, 768);
		}

		// BG2Tex bakes when its inspector flag is set: the menu's logo from the start, to z:\Works.png, which fails on a
		// machine without that drive; then a sprite of its own, through its material, to the PNG.
		[Fact]
		public void BG2TexBakesTheSpriteItIsGivenToDriveZ()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bake-tests-" + Guid.NewGuid().ToString("N")), cwd = Environment.CurrentDirectory;
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
			try
			{
				var play = new Play("GameModes.showLogo=false", "BG2Tex.DoBake=true");
				Assert.Contains("DirectoryNotFoundException", play.Run());
				Directory.CreateDirectory(Path.Combine(dir, "z:"));
				var tex = new Texture2D(3, 2);
				tex.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white, Color.black, Color.yellow });
				var r = new GameObject("art").AddComponent<SpriteRenderer>();
				r.sprite = Sprite.Create(tex, new Rect(0, 0, 3, 2), new Vector2(0.5f, 0.5f));
				var bake = (BG2Tex)UnityEngine.Object.FindObjectsOfType(typeof(BG2Tex))[0];
				bake.r = r;
				bake.DoBake = true;
				play.Run("frames 1");
				Assert.False(bake.DoBake);
				Assert.Equal(tex.GetPixels(), Image(Path.Combine(dir, "z:", "Works.png"), 3, 2).GetPixels());
			}
			finally { Environment.CurrentDirectory = cwd; }
		}
	}
}
