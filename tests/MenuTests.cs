/*
 * Covers the main menu through scripted clicks: panels swapping with the 3D characters, the
 * campaign lock on opponents and the delay before a race loads, and the online, LAN and training
 * flags. It also covers the settings' sign-in panels, the music and effects toggles, the chosen
 * character, the free-coins video and the data reset. Most tests first register through
 * AccountTests.Register. They then read the scene with Find and Text, and the prefs through both
 * UnityEngine.PlayerPrefs and the Ixrario.PlayerPrefs wrapper.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests : GameTests
	{
		[Fact]
		public void PanelsOpenAndCloseHidingTheCharactersAndTheLoginButtonsTellTheState()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnPlay\nwait 0.1");
			Assert.NotNull(Find("PlayMenu"));
			Assert.Null(Find("MainMenu"));
			Assert.NotNull(Find("characters3D"));
			game.Run("click BtnBackPlayMenu\nclick BtnSettings\nwait 0.1");
			Assert.Null(Find("characters3D"));
			Assert.Equal("Logout", Text("BtnLoginIxrarioSettingsText"));
			Assert.Equal("Login", Text("BtnLoginFacebookSettingsText"));
			game.Run("click BtnBackSettingsMenu\nwait 0.1");
			Assert.NotNull(Find("characters3D"));
			Assert.Null(Find("SettingsMenu"));
		}

		[Fact]
		public void ACampaignRaceLoadsOnlyWhenThePreviousOpponentIsBeaten()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnPlay\nclick BtnCampaign\nclick BtnEvent1\nclick BtnPreEvent1");
			// Opponent 2 stays locked while opponent 1 is unbeaten, so a second later no scene has
			// loaded and no loading panel shows.
			string late = game.Run("click BtnEvent1Opp2\nwait 1");
			Assert.DoesNotContain("SceneEvent1Campaign", late);
			Assert.Null(Find("LoadingPanel"));
			game.Run("click BtnEvent1Opp1\nwait 0.4");
			Assert.Equal("thumby", Ixrario.PlayerPrefs.GetStringACT("currentOpponent"));
			Assert.Equal(1, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
			// At 0.4 s the opponent prefs are already written but the menu scene is still active;
			// the race scene becomes active only after another 0.2 s.
			Assert.Equal("SceneMainMenu_07", UnityEngine.Engine.ActiveScene);
			game.Run("wait 0.2");
			Assert.Equal("SceneEvent1Campaign", UnityEngine.Engine.ActiveScene);
		}

		[Fact]
		public void TheOtherModesSetTheirFlagsAndLoadTheirScenes()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register);
			Assert.Contains("LobbyPseudo", game.Run("click BtnPlay\nclick BtnOnline2\nwait 0.1"));
			Assert.Equal("2", Ixrario.PlayerPrefs.GetStringACT("multipEventId"));
			Assert.True(Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode"));
			game.Run("click BtnBack\nwait 0.1\nclick BtnPlay");
			Assert.Contains("[scene] LobbyLan", game.Run("click BtnLan\nwait 0.1"));
			Assert.True(Ixrario.PlayerPrefs.GetBoolACT("isLanMode"));
			Assert.Contains("SceneTraining", game.Run("click BtnBack\nwait 1\nclick BtnPlay\nclick BtnTraining\nwait 0.1"));
			// Choosing training after LAN clears the LAN flag again.
			Assert.False(Ixrario.PlayerPrefs.GetBoolACT("isLanMode"));
		}

		[Fact]
		public void TheSettingsOpenTheFacebookOrTheEmailSignIn()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnSettings\nclick BtnLoginFacebookSettings");
			Assert.NotNull(Find("LoginPanel"));
			Assert.Null(Find("IxrarioPanel"));
			game.Run("wait 0.1\nclick BtnSettings\nclick BtnLoginIxrarioSettings");
			Assert.NotNull(Find("IxrarioPanel"));
			Assert.Null(Find("LoginPanel"));
		}

		[Fact]
		public void MusicAndSoundEffectsTurnOffAndOn()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnSettings");
			var music = Find("MusicManager").GetComponent<AudioSource>();
			var effects = Find("account").GetComponent<AudioSource>();
			game.Run("click BtnMusic");
			Assert.Equal(0, PlayerPrefs.GetInt("musicOn"));
			Assert.False(music.isPlaying);
			// A muted button is tinted black.
			Assert.Equal(Color.black, Find("BtnMusic").GetComponent<UnityEngine.UI.Image>().color);
			game.Run("click BtnSfx");
			Assert.Equal(0, PlayerPrefs.GetInt("sfxOn"));
			Assert.Equal(0f, effects.volume);
			// Turning effects off leaves the music volume at 1, so the two settings are
			// independent.
			Assert.Equal(1f, music.volume);
			game.Run("click BtnMusic\nclick BtnSfx");
			Assert.True(music.isPlaying);
			Assert.Equal(1f, effects.volume);
		}

		[Fact]
		public void TheChosenCharacterStandsInTheMenu()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register);
			// The character is written through the wrapper and saved before Restart, so the menu
			// must read it at start-up. A03 brings up knuckle in place of the default digit.
			Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", "A03");
			Ixrario.PlayerPrefs.saveACT();
			game.Restart();
			game.Run("wait 6");
			Assert.NotNull(Find("knuckle"));
			Assert.Null(Find("digit"));
			Assert.Equal("KNUCKLE", PlayerPrefs.GetString("currentRunnerName"));
		}

		[Fact]
		public void AWatchedVideoRunsTheFreeCoinsReward()
		{
			using var game = new TestGame();
			string shown = game.Run(AccountTests.Register + "\nclick BtnFreeCoins\nwait 0.1");
			Assert.Contains("[Advertisement.Show]", shown);
			Assert.Contains("FREE COINS BUTTON", shown);
			// One particle of the coin effect is the visible sign that the reward ran.
			Assert.Equal(1, Find("CoinParticles").GetComponent<ParticleSystem>().particleCount);
		}

		[Fact]
		public void ThePreEventPanelLeadsToTheOpponents()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnPlay\nclick BtnCampaign\nclick BtnEvent3");
			Assert.Null(Find("Opponents3"));
			game.Run("click BtnPreEvent3");
			// The pre-event panel closes and the opponent buttons take its place.
			Assert.Null(Find("PreEvent3"));
			Assert.NotNull(Find("BtnEvent3Opp1"));
		}

		[Fact]
		public void TheDataResetClearsBothPrefsAndTheAppsFolderAndLeavesTheServersAlone()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnSettings\nclick BtnResetData");
			Assert.False(PlayerPrefs.HasKey("ixrarioLogin"));
			Assert.Null(Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter"));
			Assert.False(Directory.Exists(Application.persistentDataPath));
			// After the restart, signing in with the registered credentials still works, so the
			// account survives on the server side.
			game.Restart();
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin sprinter7\ntype PassFieldLogin secret77\nclick BtnLogging\nwait 6");
			Assert.Equal("sprinter7", Text("UserName"));
		}
	}
}
