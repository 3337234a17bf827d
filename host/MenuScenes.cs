// The host's part for the boot scenes (preload with the terms prompt, app_loader, the login scene) and
// for the menus: the lobby's screens and the screens of the match's scene, each with its buttons (an
// object whose click message calls the screen's handler, as NGUI's button messages do).
using UnityEngine;

namespace Host
{
	public static class MenuScenes
	{
		/// <summary>
		/// These names are handed to the loaders as the scene to go to next and compared with
		/// Application.loadedLevelName by MenuRunner, so they must match the level names the game
		/// loads.
		/// </summary>
		public const string Preload = "preload";
		public const string AppLoader = "app_loader";
		public const string Login = "login";
		public const string Lobby = "lobby";

		/// <summary>"preload": the persistent controllers, the offline pages written once, the splash and
		/// the terms prompt, once.</summary>
		public static void BuildPreload()
		{
			// Preload is the only builder that calls BuildPersistent.
			MatchScenes.BuildPersistent();
			SaveOneTime pages = Kit.Go("SaveOneTime").AddComponent<SaveOneTime>();
			// The language data and the two pages are passed as text assets loaded from Resources.
			pages.XMLData = Resources.Load<TextAsset>("AllLangData");
			pages.privacyHTMLData = Resources.Load<TextAsset>("Privacy");
			pages.termsHTMLData = Resources.Load<TextAsset>("Terms");
			GameObject uiRoot = Kit.Go("UI Root");
			// The inner Go makes Camera under UI Root, and its transform becomes Anchor's parent,
			// giving UI Root, then Camera, then Anchor.
			Kit.Go("Anchor", Kit.Go("Camera", uiRoot.transform).transform);
			GameObject go = Kit.Inactive("PreloadController");
			PreloadController preload = go.AddComponent<PreloadController>();
			preload.SplashScreen = Kit.Go("Splash").AddComponent<SplashScreenController>();
			// The terms prompt is handed over as a loaded prefab reference, not placed in the
			// scene.
			preload.termsPrompt = Resources.Load<GameObject>("UI/TermsPrompt");
			go.SetActive(true);
		}

		/// <summary>"app_loader": loads the local profile, then the age and login scene.</summary>
		public static void BuildAppLoader()
		{
			Profile();
			GameObject go = Kit.Inactive("ApplicationLoader");
			// app_loader names the login scene as the one it goes to, and BuildLogin names the
			// lobby, so the boot scenes chain to the lobby through these constants.
			go.AddComponent<CNLoadingController>().AgeControlScene = Login;
			go.AddComponent<CNApplicationLoadController>();
			go.SetActive(true);
		}

		/// <summary>The login scene: the page's login or play as guest, then the title scene.</summary>
		public static void BuildLogin()
		{
			Profile();
			GameObject go = Kit.Inactive("LoginController");
			go.AddComponent<CNLoginController>().TitleScene = Lobby;
			// Both buttons target the login object, so their clicks reach the login controller's
			// handlers of those names.
			Kit.Button(go.transform, "LoginButton", go, "LoginButton");
			Kit.Button(go.transform, "GuestButton", go, "PlayAsGuestButton");
			go.SetActive(true);
		}

		/// <summary>The profile controller of a scene that loads the profile (scene ones are not kept).</summary>
		private static void Profile()
		{
			// Each boot scene after preload gets a profile controller of its own besides the
			// persistent one, configured from the same settings.
			Kit.Configured<GameProfileController>("GameProfileController", "Settings/GameProfileController");
		}

		/// <summary>"lobby": the title screen and every menu screen behind it.</summary>
		public static void BuildLobby()
		{
			Transform root = Kit.Go("UI Root").transform;
			root.gameObject.AddComponent<UIRoot>();
			Kit.Go("Camera", root).AddComponent<UICamera>();
			MatchScenes.BuildProfileReaders();

			// The title screen has None for both neighbours and is the one screen activated here;
			// Screen leaves every other one inactive.
			MenuScreenController menu = Screen<MenuScreenController>(root, "title_mobile", UIController.UIScreen.None, UIController.UIScreen.None);
			// Arguments alternate button name and handler: SinglePlayer calls
			// HandleSinglePlayerButton on the title screen, and so on.
			Buttons(menu, "SinglePlayer", "HandleSinglePlayerButton", "Multiplayer", "HandleMultiplayerButton", "Ranking", "HandleRankingButton", "Options", "HandleOptionsButton");
			menu.gameObject.SetActive(true);

			CountrySelection(root);
			TeamSelection(root);
			// The lobby's cup screen goes back to team selection; the gameplay scene's copy gets
			// None and uses PreviousScreenIfInGame instead.
			CupMatch(root, UIController.UIScreen.TeamSelection);
			PopUp(root);

			MatchmakingScreenController matchmaking = Screen<MatchmakingScreenController>(root, "Matchmaking", UIController.UIScreen.MainMenu, UIController.UIScreen.None);
			Buttons(matchmaking, "Cancel", "HandleCancelButton");

			SettingsScreenController settings = Screen<SettingsScreenController>(root, "Settings", UIController.UIScreen.CNMenu, UIController.UIScreen.None);
			settings.SfxIcon = Kit.Sprite(settings.transform, "SfxIcon");
			settings.MusicIcon = Kit.Sprite(settings.transform, "MusicIcon");
			settings.LanguageLabel = Kit.Label(settings.transform, "Language");
			Buttons(settings, "Sfx", "HandleSfxButton", "Music", "HandleMusicButton", "LanguageButton", "HandleLanguageButton", "Back", "HandleBackButton");

			RankingScreenController ranking = Screen<RankingScreenController>(root, "Ranking", UIController.UIScreen.MainMenu, UIController.UIScreen.None);
			// The item template is inactive, and GetComponentsInChildren skips inactive objects by
			// default, so MenuRunner's ranking list never counts it among the rows shown.
			GameObject item = Kit.Inactive("Item", ranking.transform);
			RankItemController rankItem = item.AddComponent<RankItemController>();
			rankItem.Country = Kit.Label(item.transform, "Country");
			rankItem.Flag = Kit.Sprite(item.transform, "Flag");
			rankItem.Score = Kit.Label(item.transform, "Score");
			rankItem.Position = Kit.Label(item.transform, "Position");
			ranking.ItemTemplate = rankItem;
			Buttons(ranking, "Back", "HandleBackButton");

			MultiplayerAgeScreenController age = Screen<MultiplayerAgeScreenController>(root, "AgeConfirmation", UIController.UIScreen.MainMenu, UIController.UIScreen.CountrySelection);
			age.AgeLabel = Kit.Label(age.transform, "Age");
			Buttons(age, "Increase", "HandleIncreaseAge", "Decrease", "HandleDecreaseAge", "Confirm", "HandleConfirmButton");

			CNScreenController options = Screen<CNScreenController>(root, "Options", UIController.UIScreen.MainMenu, UIController.UIScreen.None);
			options.IOSOnlyElements = new GameObject[0];
			Buttons(options, "Help", "HandleHelpButton", "Settings", "HandleSettingsButton", "Credits", "HandleCreditsButton", "Rate", "HandleRateButton",
				"MoreGames", "HandleMoreGamesButton", "Leaderboard", "HandleLeaderboardButton", "Achievements", "HandleAchievementsButton",
				"Privacy", "HandlePrivacyPolicyButton", "Terms", "HandleTermsButton", "Back", "ShowPreviousScreen");

			HelpScreenController help = Screen<HelpScreenController>(root, "Help", UIController.UIScreen.CNMenu, UIController.UIScreen.None);
			// The help screen's fields are private, so they are filled by name; m_totalSteps gets
			// 3.
			Kit.Set(help, "m_title", Kit.Label(help.transform, "Title"));
			Kit.Set(help, "m_instruction", Kit.Label(help.transform, "Instruction"));
			Kit.Set(help, "m_image", Kit.Sprite(help.transform, "Image"));
			Kit.Set(help, "m_pages", Kit.Label(help.transform, "Pages"));
			Kit.Set(help, "m_totalSteps", 3);
			// Buttons returns the last button it made, here the only one, so Next and Previous
			// each get their UIButton before being stored.
			Kit.Set(help, "m_nextButton", Buttons(help, "Next", "NextButtonHandler").AddComponent<UIButton>());
			Kit.Set(help, "m_prevButton", Buttons(help, "Previous", "PrevButtonHandler").AddComponent<UIButton>());
			Buttons(help, "Back", "ShowPreviousScreen");

			CreditsController credits = Screen<CreditsController>(root, "Credits", UIController.UIScreen.CNMenu, UIController.UIScreen.None);
			// Configure runs before CreditItem and CompanyName are assigned, so those two keep the
			// prefabs loaded here whatever the settings hold.
			EngineHost.Configure(credits, "Settings/Credits");
			GameObject content = Kit.Go("Content", credits.transform);
			Kit.Set(credits, "m_content", content);
			credits.CreditItem = Resources.Load<GameObject>("UI/CreditItem").GetComponent<CreditsItem>();
			credits.CompanyName = Resources.Load<GameObject>("UI/CreditsCompanyName").GetComponent<CreditsCompanyName>();
			credits.CallIn.eventReceiver = credits.gameObject;
			// PopulateCredits is called on the credits object when the call-in clip finishes.
			credits.CallIn.callWhenFinished = "PopulateCredits";
			credits.CallOut.callWhenFinished = "RemoveCredits";
			Buttons(credits, "Back", "ShowPreviousScreen");

			Popups(root);
			Controller(root);
		}

		/// <summary>The pop-up windows: their manager, with the prefab of each type, and the window stack under the UI root.</summary>
		private static void Popups(Transform p_root)
		{
			// The manager is added and configured while the object is inactive, so PopupManager
			// wakes with its configured values; UIRootPanel points at the lobby's root.
			GameObject go = Kit.Inactive("Popups", p_root);
			WindowsManager windows = go.AddComponent<WindowsManager>();
			windows.UIRootPanel = p_root;
			windows.Background = Resources.Load<GameObject>("UI/PopupBackground");
			EngineHost.Configure(go.AddComponent<PopupManager>(), "Settings/PopupManager");
			go.SetActive(true);
		}

		/// <summary>The screens of the match's scene: the end of the match, victory and defeat, the cup's
		/// next match and the cup victory, and the pop-up.</summary>
		public static void BuildGameplayScreens()
		{
			// The gameplay scene builds its own UI Root and UIController, apart from the lobby's,
			// since a scene's objects not marked to survive go when it unloads.
			Transform root = Kit.Go("UI Root").transform;
			root.gameObject.AddComponent<UIRoot>();

			EndGameScreenController endGame = Screen<EndGameScreenController>(root, "EndGame", UIController.UIScreen.None, UIController.UIScreen.None);
			endGame.LeftTeam = Elements(endGame.transform, "Left");
			endGame.RightTeam = Elements(endGame.transform, "Right");
			Buttons(endGame, "Continue", "HandleContinueButton");

			VictoryScreenController victory = Screen<VictoryScreenController>(root, "Victory", UIController.UIScreen.None, UIController.UIScreen.None);
			victory.BigCrest = Kit.Sprite(victory.transform, "BigCrest");
			victory.LeftTeam = Elements(victory.transform, "Left");
			victory.RightTeam = Elements(victory.transform, "Right");
			victory.SPElements = Kit.Go("SinglePlayer", victory.transform);
			// Next in the single-player group calls ShowNextScreen on the victory screen, while
			// the multiplayer group's MainMenu, added at the end of this method, goes to the
			// UIController.
			Kit.Button(victory.SPElements.transform, "Next", victory.gameObject, "ShowNextScreen");
			victory.MPElements = Kit.Go("Multiplayer", victory.transform);
			victory.CountryFlag = Flag(victory.MPElements.transform);

			DefeatScreenController defeat = Screen<DefeatScreenController>(root, "Defeat", UIController.UIScreen.None, UIController.UIScreen.None);
			Buttons(defeat, "MainMenu", "HandleMainMenuButton");

			CupMatchScreenController cupMatch = CupMatch(root, UIController.UIScreen.None);
			// This copy has None as its previous screen and is pointed back at the end-of-game
			// victory screen through PreviousScreenIfInGame.
			cupMatch.PreviousScreenIfInGame = UIController.UIScreen.EndGameVictory;

			CupVictoryScreenController cupVictory = Screen<CupVictoryScreenController>(root, "CupVictory", UIController.UIScreen.None, UIController.UIScreen.None);
			cupVictory.Crest = Kit.Sprite(cupVictory.transform, "Crest");
			Buttons(cupVictory, "MainMenu", "HandleMainMenuButton");

			PopUp(root);
			// The main-menu button is added last because its target, the UIController's object,
			// exists only once Controller has run.
			UIController controller = Controller(root);
			// The waiting message is made inactive under the root, hidden until something
			// activates it.
			controller.WaitingMessage = Kit.Inactive("WaitingOpponent", root);
			Kit.Button(victory.MPElements.transform, "MainMenu", controller.gameObject, "QuitToMenu");
		}

		private static UIController Controller(Transform p_root)
		{
			GameObject go = Kit.Inactive("UIController");
			UIController controller = go.AddComponent<UIController>();
			// NGUIRoot comes from the root passed in; both callers add UIRoot to it first, or
			// GetComponent would give null.
			controller.NGUIRoot = p_root.GetComponent<UIRoot>();
			go.SetActive(true);
			return controller;
		}

		private static void CountrySelection(Transform p_root)
		{
			CountrySelectionScreenController screen = Screen<CountrySelectionScreenController>(p_root, "CountrySelection", UIController.UIScreen.MainMenu, UIController.UIScreen.TeamSelection);
			screen.ScrollingPanel = Kit.Go("Panel", screen.transform).transform;
			screen.CountryClusterTemplate = Kit.Go("Cluster", screen.ScrollingPanel).transform;
			screen.CountriesPerScreen = 12;
			screen.CountryScreenOffset = 1000;
			screen.PanDuration = 0.3f;
			screen.TweenMethod = UITweener.Method.EaseInOut;
			// Only one cluster is built, with one button per CountriesPerScreen, so changing that
			// value changes how many buttons there are; with 12 they are named Country0 to
			// Country11.
			for (int i = 0; i < screen.CountriesPerScreen; i++)
			{
				CountryButton button = Kit.Go("Country" + i, screen.CountryClusterTemplate).AddComponent<CountryButton>();
				button.FlagSprite = Kit.Sprite(button.transform, "Flag");
				button.NameLabel = Kit.Label(button.transform, "Name");
			}
			screen.LeftArrow = Buttons(screen, "LeftArrow", "PreviousCountryScreen");
			screen.RightArrow = Buttons(screen, "RightArrow", "NextCountryScreen");
			Buttons(screen, "Back", "HandleBackButton");
		}

		private static void TeamSelection(Transform p_root)
		{
			TeamSelectionScreenController screen = Screen<TeamSelectionScreenController>(p_root, "TeamSelection", UIController.UIScreen.CountrySelection, UIController.UIScreen.CupMatchmaking);
			// In multiplayer the team screen leads to matchmaking instead of cup matchmaking.
			// Going back leads to country selection either way, and to cup matchmaking when in
			// game.
			screen.PreviousScreenIfMultiplayer = UIController.UIScreen.CountrySelection;
			screen.NextScreenIfMultiplayer = UIController.UIScreen.Matchmaking;
			screen.PreviousScreenIfInGame = UIController.UIScreen.CupMatchmaking;
			screen.TeamName = Kit.Label(screen.transform, "TeamName");
			screen.CaptainName = new UILabel[] { Kit.Label(screen.transform, "CaptainName") };
			screen.TeamPortrait = Kit.Sprite(screen.transform, "TeamPortrait");
			screen.CaptainPortrait = Kit.Sprite(screen.transform, "CaptainPortrait");
			screen.MobileCaptains = Kit.Go("MobileCaptains", screen.transform);
			screen.WebCaptains = Kit.Go("WebCaptains", screen.transform);
			screen.CaptainPortraitMultiA = Captain(screen, "CaptainA");
			screen.CaptainPortraitMultiB = Captain(screen, "CaptainB");
			// Each stat bar is a one-element array, so the screen gets one bar per stat.
			screen.SpeedBar = new UIProgressBar[] { Kit.Go("Speed", screen.transform).AddComponent<UIProgressBar>() };
			screen.PassingBar = new UIProgressBar[] { Kit.Go("Passing", screen.transform).AddComponent<UIProgressBar>() };
			screen.ShootingBar = new UIProgressBar[] { Kit.Go("Shooting", screen.transform).AddComponent<UIProgressBar>() };
			screen.TackleBar = new UIProgressBar[] { Kit.Go("Tackle", screen.transform).AddComponent<UIProgressBar>() };
			screen.InternalCallIn = Kit.Go("InternalCallIn", screen.transform);
			screen.InternalCallOut = Kit.Go("InternalCallOut", screen.transform);
			// Each team button is told its team and the screen to report to; the third team in the
			// list is made the default button.
			foreach (GameMapper.TeamName team in new GameMapper.TeamName[] { GameMapper.TeamName.Ben10, GameMapper.TeamName.RegularShow, GameMapper.TeamName.AdventureTime, GameMapper.TeamName.Gumball })
			{
				GameObject go = Kit.Go("Team_" + team, screen.transform);
				go.AddComponent<UISprite>();
				TeamButton button = go.AddComponent<TeamButton>();
				button.Team = team;
				button.Controller = screen;
				if (team == GameMapper.TeamName.AdventureTime)
				{
					screen.DefaultTeamButton = button;
				}
			}
			Buttons(screen, "Continue", "HandleContinueButton", "Back", "HandleBackButton");
		}

		/// <summary>A captain choice: a button whose child sprite is the portrait.</summary>
		private static UISprite Captain(TeamSelectionScreenController p_screen, string p_name)
		{
			// The captain buttons go under MobileCaptains, and the returned sprite is the portrait
			// child, not the button.
			GameObject go = Kit.Go(p_name, p_screen.MobileCaptains.transform);
			go.AddComponent<UISprite>();
			go.AddComponent<UIButton>();
			go.AddComponent<CaptainButton>().Controller = p_screen;
			return Kit.Sprite(go.transform, "Portrait");
		}

		private static CupMatchScreenController CupMatch(Transform p_root, UIController.UIScreen p_previous)
		{
			CupMatchScreenController screen = Screen<CupMatchScreenController>(p_root, "CupMatch", p_previous, UIController.UIScreen.None);
			screen.LeftTeamElements = Elements(screen.transform, "Left");
			screen.RightTeamElements = Elements(screen.transform, "Right");
			screen.MatchNumberLabel = Kit.Label(screen.transform, "MatchNumber");
			Buttons(screen, "Play", "StartGame", "Back", "ShowPreviousScreen");
			return screen;
		}

		private static void PopUp(Transform p_root)
		{
			PopUpScreenController popUp = Screen<PopUpScreenController>(p_root, "PopUp", UIController.UIScreen.None, UIController.UIScreen.None);
			popUp.MessageLabel = Kit.Label(popUp.transform, "Message");
			// Buttons returns the button it made, so each label is placed under its own button.
			popUp.ConfirmLabel = Kit.Label(Buttons(popUp, "Confirm", "HandleConfirmButton").transform, "Label");
			popUp.CancelLabel = Kit.Label(Buttons(popUp, "Cancel", "HandleCancelButton").transform, "Label");
		}

		/// <summary>
		/// Internal because MatchScenes.Hud uses it too. Every element is named after p_side, so
		/// "Left" gives LeftScore, LeftCrest, LeftTeamName and LeftFlag.
		/// </summary>
		internal static UIController.TeamUIElements Elements(Transform p_parent, string p_side)
		{
			UIController.TeamUIElements elements = new UIController.TeamUIElements();
			elements.ScoreLabel = Kit.Label(p_parent, p_side + "Score");
			elements.Crest = Kit.Sprite(p_parent, p_side + "Crest");
			elements.TeamNameLabel = Kit.Label(p_parent, p_side + "TeamName");
			// The flag's object is named after the side, and Flag puts a child named Flag under it
			// with Foreground and Background sprites.
			elements.Flag = Flag(Kit.Go(p_side + "Flag", p_parent).transform);
			return elements;
		}

		private static FlagTintComponent Flag(Transform p_parent)
		{
			FlagTintComponent flag = Kit.Go("Flag", p_parent).AddComponent<FlagTintComponent>();
			flag.Foreground = Kit.Sprite(flag.transform, "Foreground");
			flag.Background = Kit.Sprite(flag.transform, "Background");
			return flag;
		}

		/// <summary>A screen, switched off, with its call-in and call-out animations.</summary>
		private static T Screen<T>(Transform p_root, string p_name, UIController.UIScreen p_previous, UIController.UIScreen p_next) where T : CopatoonScreen
		{
			// Every screen carries its own Animation with two 0.25-second clips, played by name
			// from the CallIn and CallOut children; MenuRunner's StableScreen reads this
			// Animation's isPlaying.
			GameObject go = Kit.Inactive(p_name, p_root);
			T screen = go.AddComponent<T>();
			screen.PreviousScreen = p_previous;
			screen.NextScreen = p_next;
			Animation animation = go.AddComponent<Animation>();
			animation.clips = new AnimationClip[] { new AnimationClip { name = "call_in", length = 0.25f }, new AnimationClip { name = "call_out", length = 0.25f } };
			screen.CallIn = CallButton(go, "CallIn", animation, "call_in");
			screen.CallOut = CallButton(go, "CallOut", animation, "call_out");
			return screen;
		}

		private static UIPlayAnimation CallButton(GameObject p_screen, string p_name, Animation p_animation, string p_clip)
		{
			UIPlayAnimation play = Kit.Go(p_name, p_screen.transform).AddComponent<UIPlayAnimation>();
			play.target = p_animation;
			play.clipName = p_clip;
			return play;
		}

		/// <summary>Buttons of a screen that call its handlers: name, handler, name, handler…; returns the last.</summary>
		private static GameObject Buttons(CopatoonScreen p_screen, params string[] p_namesAndHandlers)
		{
			GameObject last = null;
			// Steps two at a time through name and handler pairs. An odd count makes i + 1 run
			// past the end and throw IndexOutOfRangeException, and an empty list returns null.
			for (int i = 0; i < p_namesAndHandlers.Length; i += 2)
			{
				last = Kit.Button(p_screen.transform, p_namesAndHandlers[i], p_screen.gameObject, p_namesAndHandlers[i + 1]);
			}
			return last;
		}
	}
}
