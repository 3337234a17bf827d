/*
 * Drives the menus end to end through the MenuTest helpers: WaitFor reaches a screen, and buttons
 * are pressed by name with Click or by sending OnClick, while EngineHost sets keys, platform and
 * reachability. The tests cover the cup from team choice to cup victory or defeat, pop-ups, the
 * Android back key, the terms prompt, guest login, settings, the age gate and localisation. Tests
 * that change shared state, such as the configuration singleton or the language, set it back
 * before they end.
 */
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class MenuTests : MenuTest
	{
		[Fact]
		public void TheCountryTeamAndCaptainChosenOnTheScreensSetUpTheCup()
		{
			BootToLobby();
			Click(WaitFor<MenuScreenController>(), "SinglePlayer");
			CountrySelectionScreenController countries = WaitFor<CountrySelectionScreenController>();
			foreach (CountryButton button in countries.GetComponentsInChildren<CountryButton>())
			{
				if (button.Country == GameMapper.CountryName.Japan)
				{
					button.SendMessage("OnClick");
				}
			}
			TeamSelectionScreenController teams = WaitFor<TeamSelectionScreenController>();
			teams.transform.Find("Team_Gumball").gameObject.SendMessage("OnClick");
			teams.transform.Find("MobileCaptains/CaptainB").gameObject.SendMessage("OnClick");
			Click(teams, "Continue");
			CupMatchScreenController cup = WaitFor<CupMatchScreenController>();

			GameFlowController.TeamMatchInfo player = GameFlowController.Instance.PlayerTeam;
			Assert.Equal(GameMapper.TeamName.Gumball, player.Team);
			Assert.Equal(GameMapper.CharacterName.Darwin, player.Captain);
			Assert.Equal(GameMapper.CountryName.Japan, player.Country);
			// The first opponent must be the first match in the chosen team's cup definition.
			Assert.Equal(GameMapper.Instance.GetCupDefinition(GameMapper.TeamName.Gumball).Matches[0], GameFlowController.Instance.OpponentTeam.Team);
			Assert.Equal("FIRST MATCH", cup.MatchNumberLabel.text);
		}

		[Fact]
		public void WonMatchesMoveTheCupOnUntilTheCupVictory()
		{
			// In a one-second match, one goal for the player decides the result at 1 to 0, which
			// the victory label checks.
			StartMatch("Playing", 1f);
			for (int match = 0; match < 3; match++)
			{
				Game.ScoreGoal(Game.RightGoal);
				Click(WaitFor<EndGameScreenController>(), "Continue");
				VictoryScreenController victory = WaitFor<VictoryScreenController>();
				Assert.Equal("1", victory.LeftTeam.ScoreLabel.text);
				Click(victory, "SinglePlayer/Next");
				// After the third win, Next leads to the cup victory screen rather than another
				// cup match, so the loop ends here.
				if (match == 2)
				{
					break;
				}
				CupMatchScreenController cup = WaitFor<CupMatchScreenController>();
				Assert.Equal(GameFlowController.Instance.CurrentCup.Matches[match + 1], GameFlowController.Instance.OpponentTeam.Team);
				Click(cup, "Play");
				PlayUntil("Playing");
				// Each new cup match starts with its own length, so it is cut back to one second
				// again.
				Game.GameDuration = 1f;
				Game.GameClock.SetUp(1f, 0f);
				Assert.Equal(match + 1, GameFlowController.Instance.CurrentCupMatch);
			}
			Click(WaitFor<CupVictoryScreenController>(), "MainMenu");
			WaitFor<MenuScreenController>();
			// The cup win is expected to be recorded for Ben in CaptainsCompleted.
			Assert.True(GameProfileController.Instance.Data.CaptainsCompleted[(int)GameMapper.CharacterName.Ben]);
		}

		[Fact]
		public void ALostMatchEndsTheCupAndGoesBackToTheMenu()
		{
			StartMatch("Playing", 1f);
			StopAi();
			Game.ScoreGoal(Game.LeftGoal);
			Click(WaitFor<EndGameScreenController>(), "Continue");
			Click(WaitFor<DefeatScreenController>(), "MainMenu");
			WaitFor<MenuScreenController>();

			Assert.Equal(MenuScenes.Lobby, Application.loadedLevelName);
			Assert.Equal(0, GameFlowController.Instance.CurrentCupMatch);
		}

		[Fact]
		public void ThePopUpConfirmsToTheNextScreenAndCancelsToTheBackOne()
		{
			BootToLobby();
			// After the type come the screen that Confirm opens, Settings, and the one that Cancel
			// opens, MainMenu.
			UIController.Instance.ShowPopUp(UIController.PopUpType.Confirmation, null, UIController.UIScreen.Settings, UIController.UIScreen.MainMenu, "sure?");
			PopUpScreenController popUp = WaitFor<PopUpScreenController>();
			Assert.Equal("Confirm", popUp.ConfirmLabel.text);
			Assert.Equal("Cancel", popUp.CancelLabel.text);
			Click(popUp, "Confirm");
			WaitFor<SettingsScreenController>();

			UIController.Instance.ShowPopUp(UIController.PopUpType.Warning, null, UIController.UIScreen.Settings, UIController.UIScreen.MainMenu, "sure?");
			Click(WaitFor<PopUpScreenController>(), "Cancel");
			WaitFor<MenuScreenController>();
		}

		[Fact]
		public void ThePopUpReachesAScreenOutsideTheSceneByQuittingToTheMenu()
		{
			StartMatch();
			// The match scene has no main menu screen, so confirming loads the lobby scene to show
			// it.
			UIController.Instance.ShowPopUp(UIController.PopUpType.Warning, null, UIController.UIScreen.MainMenu, UIController.UIScreen.MainMenu, "gone");
			Click(WaitFor<PopUpScreenController>(), "Confirm");
			WaitFor<MenuScreenController>();
			Assert.Equal(MenuScenes.Lobby, Application.loadedLevelName);
		}

		[Fact]
		public void TheAndroidBackButtonGoesToThePreviousScreen()
		{
			BootToLobby();
			Click(WaitFor<MenuScreenController>(), "SinglePlayer");
			WaitFor<CountrySelectionScreenController>();
			// Escape acts as the back button only on Android. The platform is reset after one
			// frame so later tests run as the Linux player.
			EngineHost.Platform = RuntimePlatform.Android;
			EngineHost.SetKey(KeyCode.Escape, true);
			Frames(1);
			EngineHost.SetKey(KeyCode.Escape, false);
			EngineHost.Platform = RuntimePlatform.LinuxPlayer;
			WaitFor<MenuScreenController>();
		}

		[Fact]
		public void TheTermsPromptShowsOnceWithItsOfflinePagesWrittenAndAcceptingIsRemembered()
		{
			Scenes.Install();
			EngineHost.LoadScene(MenuScenes.Preload);
			Frames(200);
			GameObject accept = GameObject.Find("AcceptButton");
			Assert.NotNull(accept);
			Assert.Equal("Terms of Use", GameObject.Find("TermsLabel").GetComponent<UILabel>().text);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Privacy.html")));
			Assert.Equal("Terms of Use", new Languages().langmeth[2]);
			EngineHost.InternetReachability = NetworkReachability.NotReachable;
			GameObject.Find("TermsButton").SendMessage("OnClick");
			EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.True(File.Exists(EtceteraAndroid.ShownPages[EtceteraAndroid.ShownPages.Count - 1].Substring("file:///".Length)));
			accept.SendMessage("OnClick");
			Frames(2);
			// Accepting writes the TermsAccepted marker and leaves Preload. The second boot finds
			// the marker and skips the prompt.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "TermsAccepted")));
			Assert.NotEqual(MenuScenes.Preload, Application.loadedLevelName);

			EngineHost.LoadScene(MenuScenes.Preload);
			Frames(200);
			Assert.Null(GameObject.Find("AcceptButton"));
			Assert.NotEqual(MenuScenes.Preload, Application.loadedLevelName);
		}

		[Fact]
		public void WithoutSkippingTheLoginTheGuestButtonGivesTheGuestProfile()
		{
			// The configuration singleton is shared by all tests, so the login is enabled only
			// inside this try and skipping is restored in finally.
			Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><skip-login>false</skip-login></server-configuration>");
			try
			{
				BootToLoginScene();
				// Setting the age to 5 first means a later 21 can only come from the guest login.
				GameProfileController.Instance.Data.ReportedAge = 5;
				Frames(100);
				Assert.Equal(MenuScenes.Login, Application.loadedLevelName);

				GameObject.Find("GuestButton").SendMessage("OnClick");
				WaitFor<MenuScreenController>();
				Assert.Equal(21, GameProfileController.Instance.Data.ReportedAge);
				Assert.True(GameProfileController.Instance.Data.UnlockMultiplayer);
			}
			finally
			{
				Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><skip-login>true</skip-login></server-configuration>");
			}
		}

		private void BootToLoginScene()
		{
			// The TermsAccepted marker keeps the terms prompt from holding the boot in Preload.
			File.Create(Path.Combine(Application.persistentDataPath, "TermsAccepted")).Close();
			Scenes.Install();
			EngineHost.LoadScene(MenuScenes.Preload);
			// Waits at most 500 frames and does not fail if the login scene never loads; the
			// caller's assertion catches that.
			for (int i = 0; i < 500 && Application.loadedLevelName != MenuScenes.Login; i++)
			{
				Frames(1);
			}
		}

		[Fact]
		public void SettingsTurnSoundAndMusicOffAndChangeTheLanguage()
		{
			BootToLobby();
			UIController.Instance.ShowScreen(UIController.UIScreen.Settings);
			SettingsScreenController settings = WaitFor<SettingsScreenController>();
			// One click on Sfx turns sound off and mutes the mixer, and Music mutes the playlists.
			// One language click goes from English to Portuguese, and a second Sfx click unmutes
			// the mixer.
			Click(settings, "Sfx");
			Click(settings, "Music");
			Click(settings, "LanguageButton");

			Assert.False(GameProfileController.Instance.Sound);
			Assert.True(MasterAudio.MixerMuted);
			Assert.True(MasterAudio.PlaylistsMuted);
			Assert.Equal("Portuguese", Localization.language);
			Assert.Equal("icon_sfx_off", settings.SfxIcon.spriteName);
			Click(settings, "Sfx");
			Assert.False(MasterAudio.MixerMuted);
		}

		[Fact]
		public void TheAgeGateUnlocksMultiplayerFromThirteen()
		{
			BootToLobby();
			Click(WaitFor<MenuScreenController>(), "Multiplayer");
			MultiplayerAgeScreenController age = WaitFor<MultiplayerAgeScreenController>();
			// Twelve clicks from 0 give an age of 12. The age is confirmed, but multiplayer stays
			// locked and the screen returns to the menu.
			for (int i = 0; i < 12; i++)
			{
				Click(age, "Increase");
			}
			Click(age, "Confirm");
			WaitFor<MenuScreenController>();
			Assert.True(GameProfileController.Instance.Data.ConfirmedAge);
			Assert.False(GameProfileController.Instance.Data.UnlockMultiplayer);

			Click(WaitFor<MenuScreenController>(), "Multiplayer");
			age = WaitFor<MultiplayerAgeScreenController>();
			// The screen reopens at the stored 12, so one more click reaches 13. That unlocks
			// multiplayer and goes on to country selection.
			Click(age, "Increase");
			Click(age, "Confirm");
			WaitFor<CountrySelectionScreenController>();
			Assert.Equal(13, GameProfileController.Instance.Data.ReportedAge);
			Assert.True(GameProfileController.Instance.Data.UnlockMultiplayer);
		}

		[Fact]
		public void HinduDigitsKeepTheNumbersOrder()
		{
			GameObject go = new GameObject("Year");
			go.AddComponent<TextMesh>();
			go.AddComponent<SetArabic3dTextHindu>().text = "2014";
			Frames(1);
			// The digits are converted during the frame and kept in their written order, not
			// reversed. The shared fixer is then set back to default numbers, which leaves the
			// text already set unchanged.
			UnityArabicSupport.ArabicFixer.UseDefaultNumbers();
			Assert.Equal("\u0662\u0660\u0661\u0664", go.GetComponent<TextMesh>().text);
		}

		[Fact]
		public void LocalizationReadsTheLanguageColumnAndFallsBack()
		{
			// English is the default language. A key with no Portuguese text falls back, giving
			// Japan, and an unknown key comes back unchanged. The language is reset at the end so
			// later tests read English.
			Assert.Equal("Ben 10", Localization.Get("team_name_ben10"));
			Localization.language = "Portuguese";
			Assert.Equal("Brasil", Localization.Get("country_name_Brazil"));
			Assert.Equal("Japan", Localization.Get("country_name_Japan"));
			Assert.Equal("no_such_key", Localization.Get("no_such_key"));
			Localization.language = "English";
		}
	}
}
