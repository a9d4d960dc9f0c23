using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player's language: its texts (StreamingAssets/Language/English.txt) and its pictures with their offsets
	// (StreamingAssets/Localization/).
	public class LanguageTests
	{
		[Fact]
		public void TheMenuTakesTheLanguagesTextsAndLocalisedLogo()
		{
			var play = new Play("GameModes.showLogo=false");
			string menu = play.Run("frames 100", "call windowNewPlayer.Ok", "frames 20", "show MenuController");
			// The new player's name is the language's default, kept as it was typed.
			Assert.Contains("/MenuController/back/ui/btnProfile/UserName: Player", menu);
			var logo = (SpriteRenderer)MenuController.instance.transform.Find("back/art/logo").GetComponent(typeof(SpriteRenderer));
			Assert.Equal(new[] { 8, 4 }, new[] { logo.sprite.texture.width, logo.sprite.texture.height });
			Assert.Equal(40f, logo.transform.localPosition.y);
			Assert.DoesNotContain("Exception", menu);
		}
	}
}
