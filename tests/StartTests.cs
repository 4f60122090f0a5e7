/*
 * Starts the game from SceneIntro and checks the first-run prefs it writes. It then restarts on
 * the same data folder to check that plain prefs survive while the wrapper's inGame flag is
 * cleared at start-up.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void IntroWritesFirstRunPrefsAndOpensTheMainMenuWhichASecondRunFindsAgain()
		{
			using var game = new TestGame();
			Assert.Contains("scene: SceneIntro", game.Run("show"));
			Assert.Contains("scene: SceneMainMenu_07", game.Run("wait 2\nshow"));
			Assert.Equal("DIGIT", PlayerPrefs.GetString("currentRunnerName"));
			Assert.Equal(1, PlayerPrefs.GetInt("sfxOn"));
			Assert.Equal(0, PlayerPrefs.GetInt("ixrarioLogin"));
			PlayerPrefs.SetInt("musicOn", 0);
			Ixrario.PlayerPrefs.SetBoolACT("inGame", true);
			Ixrario.PlayerPrefs.saveACT();

			game.Restart();
			Assert.Equal(0, PlayerPrefs.GetInt("musicOn"));
			Assert.False(Ixrario.PlayerPrefs.GetBoolACT("inGame"));
			Assert.Contains("scene: SceneMainMenu_07", game.Run("wait 2\nshow"));
		}
	}
}
