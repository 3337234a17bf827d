/*
 * Checks the player profile held by GameProfileController. It is saved as JSON under the
 * GameProfile key of PlayerPrefs and loaded back at the next boot; events fired through
 * GameEventController add rank points and set achievement bits; and the web page bridge
 * (WebPage.Calls and OnCall) logs the player in and syncs a cloud copy with a local ProfileService
 * or HttpListener. Profile always reads the controller's current Data, so after a restart it
 * refers to the new object. Login state lives in statics, so LoggedOut clears it, and Dispose also
 * restores skip-login and an empty server address after every test.
 */
using System.Collections.Generic;
using System.Reflection;
using Host;
using LitJson;
using Services;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class ProfileTests : MenuTest
	{
		private static GameProfile Profile
		{
			get { return GameProfileController.Instance.Data; }
		}

		private static bool Unlocked(Achievement p_achievement)
		{
			// Achievements is an int bit set, and an achievement counts as unlocked when its flag
			// bit is set.
			return (Profile.Achievements & (int)p_achievement) != 0;
		}

		[Fact]
		public void TheProfileItsSettingsAndAchievementsAreSavedAndLoadedBackAtTheNextStart()
		{
			BootToLobby();
			Assert.True(MasterAudio.GrabGroup("vo_title_english").groupVariations.Exists(v => v.audio.isPlaying));
			Profile.RankPoints = 7;
			Profile.CaptainsCompleted[3] = true;
			UIController.Instance.ShowScreen(UIController.UIScreen.Settings);
			SettingsScreenController settings = WaitFor<SettingsScreenController>();
			// Sfx, Music and the language button are each clicked once from their defaults; after
			// the restart the mixer and playlists must be muted, effects off and the language
			// Portuguese.
			Click(settings, "Sfx");
			Click(settings, "Music");
			Click(settings, "LanguageButton");
			Click(settings, "Back");
			// Firing the event saves the profile, which is why PlayerPrefs already holds
			// RankPoints 7.
			GameEventController.FireEvent(GameEventType.PerfectMatchWon);
			string saved = PlayerPrefs.GetString("GameProfile");
			Assert.Equal(7, (int)JsonMapper.ToObject(saved)["RankPoints"]);

			// The old object is overwritten after the restart, so the later checks pass only if
			// the values come back from saved data rather than from memory.
			GameProfile before = Profile;
			string folder = EngineHost.PersistentDataPath;
			EngineHost.Quit();
			EngineHost.Reset();
			// Keeping the same folder lets the restarted engine find what the old one saved.
			EngineHost.PersistentDataPath = folder;
			before.RankPoints = 0;
			before.Sound = before.Music = true;
			before.Achievements = before.SelectedLanguage = 0;
			BootToLobby();
			Frames(1);
			Assert.Equal(7, Profile.RankPoints);
			Assert.True(Profile.CaptainsCompleted[3]);
			Assert.True(MasterAudio.MixerMuted);
			Assert.True(MasterAudio.PlaylistsMuted);
			Assert.False(SoundManager.EffectsEnabled);
			Assert.Equal("Portuguese", Localization.language);
			GameEventController.FireEvent(GameEventType.FinishSinglePlayerMode);
			// Both event achievements must be saved: KeeperOfDistance from the earlier
			// PerfectMatchWon and IAmNumberOne from this event.
			Assert.Equal((int)(Achievement.KeeperOfDistance | Achievement.IAmNumberOne), (int)JsonMapper.ToObject(PlayerPrefs.GetString("GameProfile"))["Achievements"]);

			// Unreadable saved text gives a reset profile with RankPoints 0, and that profile is
			// written back over the bad text.
			PlayerPrefs.SetString("GameProfile", "{not json");
			GameProfileController.Instance.LoadProfileLocal();
			Assert.Equal(0, Profile.RankPoints);
			Assert.Equal(0, (int)JsonMapper.ToObject(PlayerPrefs.GetString("GameProfile"))["RankPoints"]);
		}

		[Fact]
		public void AMatchCountsRankStatisticsSavesTheProfileAndSendsTheScoreToThePage()
		{
			// A two-second match that starts in Playing; one goal into RightGoal wins it for this
			// side, giving 3 rank points and 1 rank goal, and the 3 is sent to the page's onScore.
			StartMatch("Playing", 2f);
			Game.ScoreGoal(Game.RightGoal);
			Runner.PlayToEnd();

			Assert.Equal(3, Profile.RankPoints);
			Assert.Equal(1, Profile.RankGoals);
			Assert.Equal(3, (int)JsonMapper.ToObject(PlayerPrefs.GetString("GameProfile"))["RankPoints"]);
			Assert.Contains(WebPage.Calls, c => c.Function == "TopScoresModuleComm.onScore" && (int)c.Args[0] == 3);

			// A loss adds 1 point (3 to 4), and a tackle counts into RankTackles.
			GameEventController.FireEvent(GameEventType.MatchLost);
			GameEventController.FireEvent(GameEventType.TackleOponent);
			Assert.Equal(4, Profile.RankPoints);
			Assert.Equal(1, Profile.RankTackles);
		}

		[Fact]
		public void CountedAchievementsUnlockAtTheirThresholdAndAreKeptReportedAndShown()
		{
			Persistent();
			Frames(1);
			// Each counter is set just below its threshold and then to it, with an event fired
			// after each setting; the thresholds are 50 wins, 10 golden-goal wins, 100 goals, 25
			// minion goals and 100 tackles.
			Profile.MatchesWonMultiplayer = 49;
			Profile.MultiplayerMatchesWonByGoldenGoal = 9;
			GameEventController.FireEvent(GameEventType.MatchWon);
			Assert.False(Unlocked(Achievement.CopatoonLegend));
			Assert.False(Unlocked(Achievement.TheresNoPressure));
			Profile.MatchesWonMultiplayer = 50;
			Profile.MultiplayerMatchesWonByGoldenGoal = 10;
			GameEventController.FireEvent(GameEventType.MatchWon);
			Assert.True(Unlocked(Achievement.CopatoonLegend));
			Assert.True(Unlocked(Achievement.TheresNoPressure));

			Profile.GoalsScoredMultiplayer = 99;
			Profile.GoalsScoredWithMinionsInMultiplayer = 24;
			// GoalScored carries the scorer as its argument; a null scorer is passed here.
			GameEventController.FireEvent(GameEventType.GoalScored, new object[] { null });
			Assert.False(Unlocked(Achievement.StarvingForGoals));
			Assert.False(Unlocked(Achievement.ItsDangerousToGoAlone));
			Profile.GoalsScoredMultiplayer = 100;
			Profile.GoalsScoredWithMinionsInMultiplayer = 25;
			GameEventController.FireEvent(GameEventType.GoalScored, new object[] { null });
			Assert.True(Unlocked(Achievement.StarvingForGoals));
			Assert.True(Unlocked(Achievement.ItsDangerousToGoAlone));

			Profile.TacklesHitInMultiplayer = 99;
			GameEventController.FireEvent(GameEventType.TackleOponent);
			Assert.False(Unlocked(Achievement.TheBallIsMine));
			Profile.TacklesHitInMultiplayer = 100;
			GameEventController.FireEvent(GameEventType.TackleOponent);
			Assert.True(Unlocked(Achievement.TheBallIsMine));

			Assert.Equal((int)(Achievement.CopatoonLegend | Achievement.TheresNoPressure | Achievement.StarvingForGoals | Achievement.ItsDangerousToGoAlone | Achievement.TheBallIsMine),
				(int)JsonMapper.ToObject(PlayerPrefs.GetString("GameProfile"))["Achievements"]);
			Assert.Contains(WebPage.Calls, c => c.Function == "AchievementUnityComm.doSendStat" && (string)c.Args[0] == "204,1");
			Frames(10);
			GameObject popup = GameObject.Find("AchievementPopup(Clone)");
			// After 10 frames the pop-up shows the badge sprite and name of an achievement
			// unlocked above.
			Assert.Equal("copatoonlegend", popup.transform.Find("window/badge").GetComponent<UISprite>().spriteName);
			Assert.Equal("Legend", popup.transform.Find("window/Label").GetComponent<UILabel>().text);
		}

		[Fact]
		public void EventAchievementsUnlockOnTheirEventOnly()
		{
			Persistent();
			Frames(1);
			GameEventController.FireEvent(GameEventType.MatchWon);
			// MatchWon alone unlocks neither of the two event achievements.
			Assert.False(Unlocked(Achievement.KeeperOfDistance));
			Assert.False(Unlocked(Achievement.IAmNumberOne));
			GameEventController.FireEvent(GameEventType.PerfectMatchWon);
			GameEventController.FireEvent(GameEventType.FinishSinglePlayerMode);
			Assert.True(Unlocked(Achievement.KeeperOfDistance));
			Assert.True(Unlocked(Achievement.IAmNumberOne));

			// The achievements' debug key (U) is for development builds only.
			EngineHost.SetKey(KeyCode.U, true);
			Frames(1);
			EngineHost.SetKey(KeyCode.U, false);
			// Pressing U must leave the bits exactly as the two events set them.
			Assert.Equal((int)(Achievement.KeeperOfDistance | Achievement.IAmNumberOne), Profile.Achievements);
		}

		[Fact]
		public void PlayTimeAddsUpAcrossSessionsAndAFreshProfileOrAControllerWithoutOneDoesNotThrow()
		{
			GameProfile fresh = new GameProfile();
			fresh.Reset();
			// A reset profile has one CaptainsCompleted flag for each CharacterName value.
			Assert.Equal(System.Enum.GetValues(typeof(GameMapper.CharacterName)).Length, fresh.CaptainsCompleted.Length);
			GameObject bare = new GameObject("BareProfileController");
			// A controller added bare, with no setup, must run two frames and then be destroyed
			// without throwing.
			bare.AddComponent<GameProfileController>();
			Frames(2);
			Object.Destroy(bare);
			Frames(1);

			Persistent();
			Profile.TutorialComplete = true;
			Profile.PlayTime = 100;
			// 1002 frames must raise PlayTime from 100 into the 120 to 121 range, and the saved
			// JSON must carry the same value.
			Frames(1002);
			Assert.InRange(Profile.PlayTime, 120.0, 121.0);
			Assert.InRange((double)JsonMapper.ToObject(PlayerPrefs.GetString("GameProfile"))["PlayTime"], 120.0, 121.0);
		}

		[Fact]
		public void TheChampionsBadgeNeedsEveryCaptainOnMobileAndTheWebBadgeStaysOff()
		{
			Persistent();
			Frames(1);
			// With captains 1 to 6 done, the mobile badge stays locked; setting captain 7 as well
			// unlocks it, while the web badge stays locked throughout.
			for (int captain = 1; captain < 7; captain++)
			{
				Profile.CaptainsCompleted[captain] = true;
			}
			GameEventController.FireEvent(GameEventType.FinishSinglePlayerMode);
			Assert.False(Unlocked(Achievement.WeAreTheChampionsMobile));
			Assert.False(Unlocked(Achievement.WeAreTheChampionsWeb));

			Profile.CaptainsCompleted[7] = true;
			GameEventController.FireEvent(GameEventType.FinishSinglePlayerMode);
			Assert.True(Unlocked(Achievement.WeAreTheChampionsMobile));
			Assert.False(Unlocked(Achievement.WeAreTheChampionsWeb));
		}

		[Fact]
		public void HatTrickerNeedsThreeCaptainGoalsInOneMatch()
		{
			StartMatch();
			TeamPlayer captain = Game.LeftTeam.Captain;
			// Two captain goals and a minion goal come before MatchFinished, and one captain goal
			// after it is not enough; two more captain goals make three in the new match and
			// unlock the achievement.
			GameEventController.FireEvent(GameEventType.GoalScored, captain);
			GameEventController.FireEvent(GameEventType.GoalScored, captain);
			GameEventController.FireEvent(GameEventType.GoalScored, Game.LeftTeam.Minion1);
			GameEventController.FireEvent(GameEventType.MatchFinished);
			GameEventController.FireEvent(GameEventType.GoalScored, captain);
			Assert.False(Unlocked(Achievement.HatTricker));
			GameEventController.FireEvent(GameEventType.GoalScored, captain);
			GameEventController.FireEvent(GameEventType.GoalScored, captain);
			Assert.True(Unlocked(Achievement.HatTricker));
		}

		/// <summary>The page's login state is static in the game; each test starts logged out.</summary>
		private static void LoggedOut()
		{
			// m_logged is private and static, so it is cleared through reflection.
			typeof(CNProfileController).GetField("m_logged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			CNProfileController.TEGid = null;
			CNProfileController.AUTHid = null;
			CNProfileController.AUTHPass = null;
			CNProfileController.ProfileLoaded = false;
			CNProfileLoader.ProfileVersion = 0;
			WebPage.Calls.Clear();
			WebPage.OnCall = null;
		}

		private void BootToLogin()
		{
			// Login is not skipped and the terms are accepted beforehand through the TermsAccepted
			// file; frames then play, up to 500, until the Login scene is loaded.
			Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><skip-login>false</skip-login></server-configuration>");
			System.IO.File.Create(System.IO.Path.Combine(Application.persistentDataPath, "TermsAccepted")).Close();
			Scenes.Install();
			EngineHost.LoadScene(MenuScenes.Preload);
			for (int i = 0; i < 500 && Application.loadedLevelName != MenuScenes.Login; i++)
			{
				Frames(1);
			}
		}

		public override void Dispose()
		{
			LoggedOut();
			// Every test ends with skip-login on and an empty server address, whatever it loaded
			// before.
			Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><skip-login>true</skip-login><server-base-address></server-base-address></server-configuration>");
			base.Dispose();
		}

		[Fact]
		public void ThePageLogsInAndTheCloudProfileIsLoadedAndSavedBack()
		{
			LoggedOut();
			using (ProfileService service = new ProfileService(FreePort()))
			{
				// The cloud copy starts at version 3, which the game must adopt on login.
				service.Store("{\"RankPoints\": 42, \"ReportedAge\": 30, \"CaptainsCompleted\": [false, true]}", 3);
				Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><server-base-address>" + service.Url + "</server-base-address></server-configuration>");
				Dictionary<string, string> answers = new Dictionary<string, string>
				{
					{ "isLoggedIn", "LOGGED" }, { "checkAuthorization", "AUTHORIZED" },
					{ "TEGid", "TEGid=player1" }, { "authid", "authid=a1" }, { "authpass", "authpass=p1" },
				};
				// Stands in for the page: each UnityRequest is answered at once by sending
				// answers[key] to the object and method named in arguments 1 and 2. For readCookie
				// the key is argument 3; otherwise it is the request name in argument 0.
				WebPage.OnCall = delegate(WebPage.PageCall p_call)
				{
					if (p_call.Function == "UnityRequest")
					{
						string key = (string)p_call.Args[0] == "readCookie" ? (string)p_call.Args[3] : (string)p_call.Args[0];
						WebPage.SendMessage((string)p_call.Args[1], (string)p_call.Args[2], answers[key]);
					}
				};
				BootToLogin();
				GameObject.Find("LoginButton").SendMessage("OnClick");
				for (int i = 0; i < 2000 && !CNProfileController.ProfileLoaded; i++)
				{
					Frames(1);
					System.Threading.Thread.Sleep(1);
				}
				WaitFor<MenuScreenController>();

				Assert.Contains(WebPage.Calls, c => c.Function == "AchievementModule.onOpenWindow");
				Assert.True(CNProfileController.IsLogged);
				Assert.Equal(42, Profile.RankPoints);
				Assert.Equal(3, CNProfileLoader.ProfileVersion);

				Profile.RankPoints = 43;
				GameProfileController.Instance.SaveProfile();
				Profile.CaptainsCompleted[2] = true;
				GameProfileController.Instance.SaveProfile();
				// The two saves raise the version from 3 to 5, one step per save; the loop waits
				// for the local version, after which the service must hold version 5 and exactly
				// the game's serialized profile.
				for (int i = 0; i < 500 && CNProfileLoader.ProfileVersion != 5; i++)
				{
					Frames(1);
					System.Threading.Thread.Sleep(1);
				}
				Assert.Equal(5, service.Version);
				Assert.Equal(43, (int)JsonMapper.ToObject(service.Profile)["RankPoints"]);
				Assert.Equal(JsonMapper.ToJson(Profile), service.Profile);
			}
		}

		[Fact]
		public void ASaveAnsweredWithoutJsonEndsSoTheNextSaveCanBeSent()
		{
			LoggedOut();
			CNProfileController.TEGid = "player1";
			CNProfileController.AUTHid = "a1";
			CNProfileController.AUTHPass = "p1";
			CNProfileController.ProfileLoaded = true;
			int port = FreePort();
			int requests = 0;
			// Every request is answered with an HTML body rather than JSON.
			System.Net.HttpListener server = Serve(port, delegate(string p_path)
			{
				System.Threading.Interlocked.Increment(ref requests);
				return System.Text.Encoding.UTF8.GetBytes("<html>Bad Gateway</html>");
			});
			try
			{
				Singleton<GameConfiguration>.Instance.LoadFromXml("<server-configuration><server-base-address>http://127.0.0.1:" + port + "/profile</server-base-address></server-configuration>");
				Persistent();
				CNProfileController.Instance.Initialize();
				Frames(1);
				// Each save must reach the server exactly once and end with Saving false, or the
				// second save would never be sent.
				for (int save = 1; save <= 2; save++)
				{
					CNProfileController.Instance.SaveUserInformation(false);
					for (int i = 0; i < 1000 && (requests < save || CNProfileController.Instance.Saving); i++)
					{
						Frames(1);
						System.Threading.Thread.Sleep(5);
					}
					Assert.Equal(save, requests);
					Assert.False(CNProfileController.Instance.Saving);
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AFailedOrMissingPageAnswerLeavesTheGuestProfile(bool p_pageAnswers)
		{
			LoggedOut();
			// With true, the page answers every request with LOG_FAILED; with false, OnCall is
			// null and nothing answers. Either way the guest profile must stay, with age 21 and
			// multiplayer unlocked.
			if (p_pageAnswers)
			{
				WebPage.OnCall = delegate(WebPage.PageCall p_call)
				{
					if (p_call.Function == "UnityRequest")
					{
						WebPage.SendMessage((string)p_call.Args[1], (string)p_call.Args[2], "LOG_FAILED");
					}
				};
			}
			BootToLogin();
			GameObject.Find("LoginButton").SendMessage("OnClick");
			WaitFor<MenuScreenController>();

			Assert.False(CNProfileController.IsLogged);
			Assert.Equal(21, Profile.ReportedAge);
			Assert.True(Profile.UnlockMultiplayer);
		}
	}
}
