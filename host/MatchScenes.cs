// The host's part for the match: the persistent controllers the first scene holds, the "loading" scene
// and the "gameplay" scene, built with their inspector fields from the Resources data.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Every builder here makes its objects in code rather than from scene files. An object is
	/// created inactive, its components are added and filled, and only then is it activated. Unity
	/// defers a component's Awake and OnEnable while its object is inactive, so each component
	/// starts with its references already set.
	/// </summary>
	public static class MatchScenes
	{
		/// <summary>The game server's director address (host:port) the online mode points the game at;
		/// null keeps the game's own setting.</summary>
		public static string Director;

		/// <summary>The controllers that live through every scene (they keep themselves on load).</summary>
		public static void BuildPersistent()
		{
			// The profile controller is made and activated first, so it is already awake when
			// every later object in this method wakes.
			GameObject profile = Kit.Inactive("GameProfileController");
			EngineHost.Configure(profile.AddComponent<GameProfileController>(), "Settings/GameProfileController");
			profile.SetActive(true);

			// The audio is a prefab clone rather than built parts, and it is marked here to
			// survive scene loads; the cast needs the loaded resource to be a GameObject.
			GameObject audio = (GameObject)Object.Instantiate(Resources.Load("MasterAudio"));
			Object.DontDestroyOnLoad(audio);

			Kit.Configured<GameMapper>("GameMapper", "Settings/GameMapper");
			Kit.Configured<TeamPlayerDataController>("TeamPlayerDataController", "Settings/TeamPlayerDataController");
			GameObject fsmMaster = Kit.Configured<FsmMaster>("FsmMaster", "Settings/FsmMaster").gameObject;
			Object.DontDestroyOnLoad(fsmMaster);
			new GameObject("NetworkManager").AddComponent<NetworkManager>();
			new GameObject("TimeManager").AddComponent<TimeManager>();
			new GameObject("NetworkTeamUpdate").AddComponent<NetworkTeamUpdate>();
			// The connection stays inactive while its addresses are written, so when it is
			// activated below it starts with the director values rather than its own.
			GameObject connection = Kit.Inactive("SmartFoxConnection");
			SmartFoxConnection smartFox = connection.AddComponent<SmartFoxConnection>();
			// With Director null both addresses keep the component's values; otherwise both come
			// from that one string, the regions address being the director followed by a fixed
			// path.
			if (Director != null)
			{
				smartFox.DirectorServerAdress = Director;
				smartFox.RegionsServerAdress = Director + "/papi-sss/v2/config/sss";
			}
			connection.SetActive(true);
			Kit.Go("UI Camera").AddComponent<UICamera>();
			GameObject voiceOver = Kit.Inactive("VoiceOverController");
			voiceOver.AddComponent<VoiceOverController>().AvailableLanguages = new System.Collections.Generic.List<string> { "English", "Portuguese" };
			voiceOver.SetActive(true);
		}

		/// <summary>The persistent controllers that read the profile as they start (the sound and music
		/// settings, the achievements earned), made once the profile is loaded: in the first lobby.</summary>
		public static void BuildProfileReaders()
		{
			// Instance serves as the marker that this has already run: on a later lobby visit the
			// flow controller exists, and neither it nor the achievements are made again.
			if (GameFlowController.Instance == null)
			{
				new GameObject("GameFlowController").AddComponent<GameFlowController>();
				Achievements();
			}
		}

		/// <summary>The achievements (one condition an object) and the leaderboard statistics.</summary>
		private static void Achievements()
		{
			GameObject go = Kit.Inactive("Achievements");
			go.AddComponent<AchievementController>().AchievementPopup = Resources.Load<GameObject>("UI/AchievementPopup");
			go.AddComponent<LeaderBoardController>();
			// Each condition type gets its own child object, named after the type, under the
			// inactive Achievements object, so all of them wake together with the controller and
			// the leaderboard when it is activated.
			System.Type[] conditions = { typeof(CopatoonLegend), typeof(HatTricker), typeof(IAmNumberOne), typeof(ItsDangerousToGoAlone), typeof(KeeperOfDistance),
				typeof(StarvingForGoals), typeof(TheBallIsMine), typeof(TheresNoPressure), typeof(WeAreTheChampionsMobile), typeof(WeAreTheChampionsWeb) };
			foreach (System.Type condition in conditions)
			{
				Kit.Go(condition.Name, go.transform).AddComponent(condition);
			}
			go.SetActive(true);
		}

		/// <summary>"loading": holds the screen (its pixel camera and spinner), then GameFlowController loads the next level.</summary>
		public static void BuildLoading()
		{
			Kit.Go("LoadingCamera").AddComponent<ScreenCamera>();
			Rotator spinner = Kit.Go("LoadingSpinner").AddComponent<Rotator>();
			spinner.Axis = Vector3.forward;
			spinner.IgnoreTimeScale = true;
			Kit.Inactive("LoadingController").AddComponent<LoadingController>().gameObject.SetActive(true);
		}

		/// <summary>"gameplay": the field, the goals, the two teams with their spawn points, the camera,
		/// the clock, the cutscenes, the HUD, the input and the game controller with its FSM.</summary>
		public static void BuildGameplay()
		{
			GameObject camera = Kit.Go("GameplayCamera");
			// The tag makes Camera.main return this camera; the CameraController added next is
			// placed at the world origin.
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			CameraController cameraController = camera.AddComponent<CameraController>();
			cameraController.SetPosition(Vector3.zero);
			GameObject uiCamera = Kit.Go("UICamera");
			uiCamera.AddComponent<UICamera>();

			// The field's areas are trigger boxes positioned relative to the field object. The
			// pitch box is 40 by 24 and 5 high with its center at y 2.5, so it spans x -20 to 20,
			// z -12 to 12 and y 0 to 5.
			FieldController field = Kit.Inactive("Field").AddComponent<FieldController>();
			field.FieldCollider = Kit.Area(field.transform, "Field", new Vector3(0, 2.5f, 0), new Vector3(40, 5, 24));
			// The goal boxes sit at x -21 and 21 and are 2 deep, covering x 20 to 22 on each side.
			// That is just beyond the goal objects made further down at x -20 and 20.
			field.LeftGoalCollider = Kit.Area(field.transform, "LeftGoal", new Vector3(-21, 1, 0), new Vector3(2, 2, 6));
			field.RightGoalCollider = Kit.Area(field.transform, "RightGoal", new Vector3(21, 1, 0), new Vector3(2, 2, 6));
			// The penalty areas at x ±17, 6 wide, cover 14 to 20, and the goal areas at ±18.5, 3
			// wide, cover 17 to 20, so both end at x 20, where the goals stand.
			field.LeftPenaltyAreaCollider = Kit.Area(field.transform, "LeftPenaltyArea", new Vector3(-17, 2.5f, 0), new Vector3(6, 5, 12));
			field.RightPenaltyAreaCollider = Kit.Area(field.transform, "RightPenaltyArea", new Vector3(17, 2.5f, 0), new Vector3(6, 5, 12));
			field.LeftGoalAreaCollider = Kit.Area(field.transform, "LeftGoalArea", new Vector3(-18.5f, 2.5f, 0), new Vector3(3, 5, 8));
			field.RightGoalAreaCollider = Kit.Area(field.transform, "RightGoalArea", new Vector3(18.5f, 2.5f, 0), new Vector3(3, 5, 8));
			// The field is activated only after all seven colliders are assigned, so the
			// controller wakes with every one set.
			field.gameObject.SetActive(true);

			GameObject controllerObject = Kit.Inactive("GameController");
			GameController game = controllerObject.AddComponent<GameController>();
			EngineHost.Configure(game, "Settings/GameController");
			// The FSM gets its template while the object is still inactive. The object is
			// activated near the end of BuildGameplay, after the HUD, cutscenes and gameplay
			// screens exist, so the controller and its FSM start with all of them in the scene.
			PlayMakerFSM gameFsm = controllerObject.AddComponent<PlayMakerFSM>();
			gameFsm.fsmTemplate = Resources.Load<FsmTemplate>("Fsm/GameController");

			game.FieldCenter = Kit.Go("FieldCenter").transform;
			game.LeftGoal = Kit.Go("LeftGoal", null, new Vector3(-20, 0, 0)).AddComponent<Goal>();
			game.RightGoal = Kit.Go("RightGoal", null, new Vector3(20, 0, 0)).AddComponent<Goal>();
			game.LeftTeam = Team("LeftTeam", -1);
			game.RightTeam = Team("RightTeam", 1);
			// Reads GameFlowController.Instance, which only BuildProfileReaders creates, so this
			// scene must be built after a lobby has run; with no instance this line throws a
			// NullReferenceException.
			game.PlayerTeam = GameFlowController.Instance.PlayerIsLeftTeam ? game.LeftTeam : game.RightTeam;
			game.GameClock = Kit.Go("Clock").AddComponent<Clock>();
			game.GameplayCamera = cameraController;
			game.StadiumGrass = Kit.Go("StadiumGrass").AddComponent<MeshRenderer>();
			game.SelectedGizmo = Gizmo("SelectedGizmo");
			game.SelectedOpponentGizmo = Gizmo("SelectedOpponentGizmo");
			game.BallOwnerGizmo = Kit.Go("BallOwnerGizmo").AddComponent<OverheadFeedbackController>();
			game.EndGameWarning = Kit.CallAnimation("EndGameWarning", null, "warning", 1f);
			game.AdvertisingController = Advertising();
			game.InGameInstructions = Kit.Inactive("InGameInstructions").AddComponent<InstructionsController>();
			game.MobileInGameInstructions = Kit.Inactive("MobileInstructions").AddComponent<MobileInstructions>();
			game.PauseMenuMobile = Kit.Inactive("PauseMenuMobile");

			UIHUDController hud = Hud();
			// Options needs the HUD's MenuMobile and the game's InGameInstructions and
			// PauseMenuMobile, so it must follow both Hud() and the assignments above.
			Options(hud, game);
			Cutscenes(hud, camera);
			GameObject crowd = Kit.Inactive("Crowd");
			crowd.AddComponent<AudioSource>().loop = true;
			SoundSettingsFromTable crowdSound = crowd.AddComponent<SoundSettingsFromTable>();
			crowdSound.KeyInTable = "crowd_loop";
			crowdSound.AutoAddVolumeControl = true;
			crowd.SetActive(true);
			// The gameplay screens are built before the HUD and the game controller are activated,
			// so both wake after the end-of-match screens and their UIController exist.
			MenuScenes.BuildGameplayScreens();
			hud.gameObject.SetActive(true);
			controllerObject.SetActive(true);
			Input();
		}

		/// <summary>A team object with its spawn points; the left team's side is negative x.</summary>
		private static Team Team(string p_name, float p_side)
		{
			GameObject go = Kit.Inactive(p_name);
			Team team = go.AddComponent<Team>();
			// p_side is -1 for the left team and 1 for the right, and it scales every x. For the
			// left team the captain stands at x -5, the minions at -9 (z -6 and 6) and -13, and
			// the keeper at -18, two units in front of its goal at -20.
			team.TeamColorTint = p_side < 0 ? Color.red : Color.blue;
			team.CaptainPosition = Kit.Go("CaptainPosition", go.transform, new Vector3(5 * p_side, 0, 0)).transform;
			team.CaptainKickOffPosition = Kit.Go("CaptainKickOffPosition", go.transform, new Vector3(0.6f * p_side, 0, 0)).transform;
			// Yaw 90 turns the kick-off point to face +x for both teams, since this rotation does
			// not depend on p_side.
			team.CaptainKickOffPosition.rotation = Quaternion.Euler(0, 90, 0);
			team.Minion1Position = Kit.Go("Minion1Position", go.transform, new Vector3(9 * p_side, 0, -6)).transform;
			team.Minion2Position = Kit.Go("Minion2Position", go.transform, new Vector3(9 * p_side, 0, 6)).transform;
			team.Minion3Position = Kit.Go("Minion3Position", go.transform, new Vector3(13 * p_side, 0, 0)).transform;
			team.GoalKeeperPosition = Kit.Go("GoalKeeperPosition", go.transform, new Vector3(18 * p_side, 0, 0)).transform;
			go.SetActive(true);
			return team;
		}

		private static Transform Gizmo(string p_name)
		{
			GameObject gizmo = Kit.Go(p_name, null, new Vector3(0, 2.5f, 0));
			Animation animation = Kit.Go("Marker", gizmo.transform).AddComponent<Animation>();
			animation.clip = new AnimationClip { name = "bounce", length = 0.5f };
			return gizmo.transform;
		}

		private static UIHUDController Hud()
		{
			// The HUD is still inactive when this returns; BuildGameplay activates it only after
			// Options and Cutscenes have used it.
			GameObject go = Kit.Inactive("HUD");
			UIHUDController hud = go.AddComponent<UIHUDController>();
			hud.LeftScoreLabel = Kit.Go("LeftScore", go.transform).AddComponent<UILabel>();
			hud.RightScoreLabel = Kit.Go("RightScore", go.transform).AddComponent<UILabel>();
			hud.ClockTime = Kit.Go("Clock", go.transform).AddComponent<UILabel>();
			hud.LeftScoreBG = Kit.Go("LeftScoreBG", go.transform).AddComponent<UISprite>();
			hud.RightScoreBG = Kit.Go("RightScoreBG", go.transform).AddComponent<UISprite>();
			hud.MessageBoard = Kit.Inactive("GoldenGoalBoard", go.transform);
			hud.CallIn = Kit.CallAnimation("CallIn", go.transform, "hud_in", 0.3f).gameObject;
			hud.CallOut = Kit.CallAnimation("CallOut", go.transform, "hud_out", 0.3f).gameObject;
			hud.MenuWeb = Kit.Go("MenuWeb", go.transform);
			hud.MenuMobile = Kit.Go("MenuMobile", go.transform);
			hud.LeftTeamElements = MenuScenes.Elements(go.transform, "LeftTeam");
			hud.RightTeamElements = MenuScenes.Elements(go.transform, "RightTeam");
			return hud;
		}

		/// <summary>The sponsor boards: two on the pitch sharing their material, one that fades after the intro, and the
		/// loading screen's picture.</summary>
		private static AdvertisingController Advertising()
		{
			AdvertisingController ads = Kit.Inactive("AdvertisingController").AddComponent<AdvertisingController>();
			EngineHost.Configure(ads, "Settings/AdvertisingController");
			// Both field boards get the same Material instance through sharedMaterials, so a
			// change to it shows on both. The fade board's material is separate and starts with a
			// white tint.
			Material field = new Material((Shader)null) { name = "advertising_difuse" };
			Material fade = new Material((Shader)null) { name = "advertising_alpha" };
			fade.SetColor("_TintColor", Color.white);
			ads.FieldAdvertising = new MeshRenderer[] { Board("FieldBoardLeft", ads.transform, field), Board("FieldBoardRight", ads.transform, field) };
			ads.FadeAdvertising = new MeshRenderer[] { Board("FadeBoard", ads.transform, fade) };
			ads.LoadAdvertising = new UITexture[] { Kit.Go("LoadingAdvertising", ads.transform).AddComponent<UITexture>() };
			ads.gameObject.SetActive(true);
			return ads;
		}

		private static MeshRenderer Board(string p_name, Transform p_parent, Material p_material)
		{
			MeshRenderer board = Kit.Go(p_name, p_parent).AddComponent<MeshRenderer>();
			board.sharedMaterials = new Material[] { p_material };
			return board;
		}

		/// <summary>The in-match options: pause (with the controls shown, and the pause menu's resume), mute, fullscreen, and exit
		/// with its confirmation, whose confirm leaves through the options so that a paused match is resumed first.</summary>
		private static void Options(UIHUDController p_hud, GameController p_game)
		{
			// The options component sits on the HUD's MenuMobile object, and every button here
			// except Cancel targets that object, so their click messages reach
			// WebOptionsComponent's handlers. Cancel goes to the confirmation object instead.
			GameObject go = p_hud.MenuMobile;
			WebOptionsComponent options = go.AddComponent<WebOptionsComponent>();
			options.PauseButton = Kit.Button(go.transform, "Pause", go, "HandlePause");
			Kit.Button(go.transform, "Mute", go, "HandleMute");
			Kit.Button(go.transform, "Fullscreen", go, "HandleFullscreen");
			Kit.Button(go.transform, "Exit", go, "HandleRequestExit");
			// m_instructions and m_icon are private fields filled by name. InGameInstructions must
			// already be set, which BuildGameplay does before calling Options.
			Kit.Set(options, "m_instructions", p_game.InGameInstructions);
			Kit.Set(options, "m_icon", Kit.Sprite(go.transform, "PauseIcon"));
			GameObject exit = Kit.Inactive("ExitConfirmation", go.transform);
			options.ExitConfirmation = exit.AddComponent<ExitGameConfirmation>();
			Kit.Set(options.ExitConfirmation, "m_callIn", Kit.CallAnimation("CallIn", exit.transform, "exit_in", 0.25f));
			UIPlayAnimation callOut = Kit.CallAnimation("CallOut", exit.transform, "exit_out", 0.25f);
			// Once the exit_out clip finishes, UIPlayAnimation sends CallOutFinished to the
			// confirmation object, which carries ExitGameConfirmation.
			callOut.eventReceiver = exit;
			callOut.callWhenFinished = "CallOutFinished";
			Kit.Set(options.ExitConfirmation, "m_callOut", callOut);
			Kit.Button(exit.transform, "Confirm", go, "HandleExit");
			Kit.Button(exit.transform, "Cancel", exit, "CancelHandler");
			// The pause menu's Resume sends HandlePause to the same object as the Pause button, so
			// both run the one handler.
			Kit.Button(p_game.PauseMenuMobile.transform, "Resume", go, "HandlePause");
		}

		private static void Cutscenes(UIHUDController p_hud, GameObject p_camera)
		{
			GameObject go = Kit.Inactive("CutsceneController");
			CutsceneController cutscenes = go.AddComponent<CutsceneController>();
			// Configure runs first because the next lines read IntroAnim, EndAnim and the two goal
			// clips from the component. Until Configure fills them they are unset, and the clip
			// arrays would hold nulls.
			EngineHost.Configure(cutscenes, "Settings/CutsceneController");
			cutscenes.AnimationHolder = Kit.Go("Cutscene", go.transform).AddComponent<Animation>();
			cutscenes.AnimationHolder.clips = new AnimationClip[] { cutscenes.IntroAnim, cutscenes.EndAnim };
			cutscenes.GoalAnimationHolder = Kit.Inactive("GoalCutscene", go.transform).AddComponent<Animation>();
			cutscenes.GoalAnimationHolder.clips = new AnimationClip[] { cutscenes.GoalAnimLeft, cutscenes.GoalAnimRight };
			cutscenes.GoalAnimationHolder.gameObject.AddComponent<CutsceneEventListener>();
			cutscenes.GoalAnimationHolder.gameObject.AddComponent<CutsceneCameraComponent>().ObjectsToDisable = new List<GameObject> { Kit.Inactive("GoalCelebration", go.transform) };
			cutscenes.LeftGoalObjectsRoot = GoalObjects("LeftGoalObjects", go.transform);
			cutscenes.RightGoalObjectsRoot = GoalObjects("RightGoalObjects", go.transform);
			cutscenes.Hud = p_hud;
			cutscenes.CompleteStadiumBase = Kit.Go("StadiumBase", go.transform);
			cutscenes.CompleteStadiumField = Kit.Go("StadiumField", go.transform);
			cutscenes.CompleteStadiumGlobe = Kit.Go("StadiumGlobe", go.transform);
			AutoRotator globe = cutscenes.CompleteStadiumGlobe.AddComponent<AutoRotator>();
			globe.Speed = new Vector3(0, 10, 0);
			globe.Active = true;
			cutscenes.CompleteStadiumHull = Kit.Go("StadiumHull", go.transform);
			cutscenes.CompleteStadiumEffects = Kit.Go("StadiumEffects", go.transform);
			cutscenes.AmazonasBG = Kit.Inactive("AmazonasBG", go.transform);
			cutscenes.RioBG = Kit.Inactive("RioBG", go.transform);
			cutscenes.SampaBG = Kit.Inactive("SampaBG", go.transform);
			go.SetActive(true);
		}

		private static GameObject GoalObjects(string p_name, Transform p_parent)
		{
			GameObject go = Kit.Go(p_name, p_parent);
			go.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material(), new Material() };
			return go;
		}

		/// <summary>The input controller and its on-screen joystick, hidden until input is enabled.</summary>
		private static void Input()
		{
			GameObject go = Kit.Inactive("InputController");
			InputController input = go.AddComponent<InputController>();
			GameObject joystickObject = Kit.Inactive("VirtualJoystick", go.transform);
			VirtualJoystick joystick = joystickObject.AddComponent<VirtualJoystick>();
			joystick.Base = Kit.Go("Base", joystickObject.transform);
			joystick.StickArea = Kit.Go("StickArea", joystickObject.transform);
			joystick.StickParent = Kit.Go("StickParent", joystickObject.transform);
			// The touch box is 200 by 200, and StickMax below sits 100 to the right of the stick
			// parent, at the right edge of that box.
			joystick.StickParent.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
			joystick.Stick = Kit.Go("Stick", joystick.StickParent.transform);
			joystick.StickMax = Kit.Go("StickMax", joystick.StickParent.transform, new Vector3(100, 0, 0));
			joystick.AttackLabels = new UILabel[] { Kit.Go("KickLabel", joystickObject.transform).AddComponent<UILabel>() };
			joystick.DefenseLabels = new UILabel[] { Kit.Go("TackleLabel", joystickObject.transform).AddComponent<UILabel>() };
			input.MobileJoystick = joystick;
			// The joystick child keeps its own inactive flag when its parent activates, so only
			// the input controller wakes here.
			go.SetActive(true);
		}
	}

	/// <summary>Small helpers to make scene objects.</summary>
	public static class Kit
	{
		/// <summary>
		/// The parent is set before the local position, so p_localPosition is taken in the parent's
		/// space. With no position given, the object sits at the parent's origin, or at the world
		/// origin when there is no parent.
		/// </summary>
		public static GameObject Go(string p_name, Transform p_parent = null, Vector3? p_localPosition = null)
		{
			GameObject go = new GameObject(p_name);
			if (p_parent != null)
			{
				go.transform.parent = p_parent;
			}
			go.transform.localPosition = p_localPosition ?? Vector3.zero;
			return go;
		}

		/// <summary>
		/// The object is deactivated before any component exists. Unlike Go, its local position is
		/// never set, and assigning transform.parent keeps the world position, so a child made here
		/// stays at the world origin: under a parent at x 5 its local x becomes -5.
		/// </summary>
		public static GameObject Inactive(string p_name, Transform p_parent = null)
		{
			GameObject go = new GameObject(p_name);
			go.SetActive(false);
			if (p_parent != null)
			{
				go.transform.parent = p_parent;
			}
			return go;
		}

		/// <summary>A component on its own object, its fields read from a Resources file before it wakes.</summary>
		public static T Configured<T>(string p_name, string p_resourcePath) where T : Component
		{
			// The component is added while the object is inactive, so its Awake waits for the
			// SetActive(true) below and runs after Configure.
			GameObject go = Inactive(p_name);
			T component = go.AddComponent<T>();
			EngineHost.Configure(component, p_resourcePath);
			go.SetActive(true);
			return component;
		}

		public static UILabel Label(Transform p_parent, string p_name)
		{
			return Go(p_name, p_parent).AddComponent<UILabel>();
		}

		public static UISprite Sprite(Transform p_parent, string p_name)
		{
			return Go(p_name, p_parent).AddComponent<UISprite>();
		}

		/// <summary>A button: its click message calls the function on the target, as NGUI's button message does.</summary>
		public static GameObject Button(Transform p_parent, string p_name, GameObject p_target, string p_function)
		{
			// Nothing checks that the target has a method named p_function; a wrong name only
			// comes to light when a click message is sent.
			GameObject go = Go(p_name, p_parent);
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = p_target;
			message.functionName = p_function;
			return go;
		}

		/// <summary>Sets a serialized field that the script keeps private, as loading a scene does.</summary>
		public static void Set(object p_target, string p_field, object p_value)
		{
			// With these flags GetField misses private fields declared on a base class. For a name
			// it does not find it returns null, so SetValue throws a NullReferenceException; a
			// value of the wrong type makes SetValue throw an ArgumentException.
			p_target.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p_target, p_value);
		}

		/// <summary>A trigger box of the field.</summary>
		public static BoxCollider Area(Transform p_parent, string p_name, Vector3 p_center, Vector3 p_size)
		{
			// p_center becomes the box object's local position under p_parent while the collider's
			// own center stays zero, so the whole object is moved, not just the box.
			BoxCollider box = Go(p_name, p_parent, p_center).AddComponent<BoxCollider>();
			box.size = p_size;
			box.isTrigger = true;
			return box;
		}

		/// <summary>An object whose click plays a clip on its own Animation, as NGUI's call-in and call-out
		/// buttons do.</summary>
		public static UIPlayAnimation CallAnimation(string p_name, Transform p_parent, string p_clip, float p_length)
		{
			GameObject go = Go(p_name, p_parent);
			Animation animation = go.AddComponent<Animation>();
			// The clip is registered under p_clip and UIPlayAnimation is given the same name, so
			// the two always match; the clip has a length but no curves.
			animation.clips = new AnimationClip[] { new AnimationClip { name = p_clip, length = p_length } };
			UIPlayAnimation play = go.AddComponent<UIPlayAnimation>();
			play.target = animation;
			play.clipName = p_clip;
			return play;
		}
	}
}
