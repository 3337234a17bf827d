/// <summary>
/// Runs one football match scene: it sets up teams, stadium, ball, player state machines and AI,
/// then drives kick-offs, goals, the match clock, golden goal and the end of the match. Most flow
/// is event driven: a PlayMakerFSM on the same object calls these public methods, and SendFSMEvent
/// sends GameControllerEvents back to it by name. Single-player and networked play share the code
/// and branch on IsSinglePlayer. In network play, goals and kick-off input travel through
/// NetworkManager callbacks subscribed in SetupTeams. Score, kick-off team and end flags are held
/// here and read by the cutscene, UI and profile code.
/// </summary>
public class GameController : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Static so it can be set before this scene's controller exists; while it is true, Update
    /// calls Disconnect(false) every frame, and m_gameEnded makes that act only once.
    /// </summary>
    public static bool HasDisconnectedOnLoading;
    public AdvertisingController AdvertisingController;
    public InstructionsController InGameInstructions;
    public MobileInstructions MobileInGameInstructions;
    public Clock GameClock;
    public UIPlayAnimation EndGameWarning;
    public float GameDuration;
    public float GameEndingWarning;
    public float GameEndingBingSeconds;
    public UnityEngine.Transform FieldCenter;
    public UnityEngine.GameObject BallPrefab;
    public Goal LeftGoal;
    public Goal RightGoal;
    public float GoalkeeperGoalDistance;
    public Team LeftTeam;
    public Team RightTeam;
    public Team PlayerTeam;
    public TeamPlayer SelectedPlayer;
    public UnityEngine.Transform SelectedGizmo;
    public OverheadFeedbackController BallOwnerGizmo;
    public TeamPlayer SelectedOpponent;
    public UnityEngine.Transform SelectedOpponentGizmo;
    public bool DebugLowFps;
    public float KickOffTimeout;
    public float CharacterRotationSpeed;
    public AiControllerData PlayerTeamAiData;
    public AiControllerData[] ComputerTeamAiData;
    public AiControllerData[] MobileComputerTeamAiData;
    public UnityEngine.Renderer StadiumGrass;
    public CameraController GameplayCamera;
    public bool GoldenGoalActive;
    public UnityEngine.GameObject PauseMenuWeb;
    public UnityEngine.GameObject PauseMenuMobile;
    public bool CheatModeEnabled;
    private bool m_instructionsShown;
    public GameController() {
    }

    private float m_IDKFAtimeout;
    private string m_IDKFAstring;
    public enum States : int {
        Starting = 0,
        KickOff = 1,
        Playing = 2,
        Goal = 3,
        Paused = 4,
        Finished = 5
    }

    /// <summary>
    /// Set by the first instance to reach Awake; later instances leave it unchanged.
    /// </summary>
    public static GameController Instance = null;
    private PlayMakerFSM m_fsm;
    private int m_leftTeamScore;
    private int m_rightTeamScore;
    /// <summary>
    /// Team that takes the next kick-off: LeftTeam from Start, then after each goal the team that
    /// conceded.
    /// </summary>
    private Team m_kickoffTeam;
    private System.Collections.Generic.List<TeamPlayer> m_allPlayers;
    private bool m_gameTimeEnded;
    /// <summary>
    /// Set by EndGame or Disconnect; once true, Disconnect does nothing, so the disconnect pop-up
    /// and LeaveMatch happen at most once.
    /// </summary>
    private bool m_gameEnded;
    private bool m_gameEndWarned;
    private bool m_goldenGoalWasLeft;
    private float m_checkConnectionTime;
    /// <summary>
    /// Seconds between internet reachability checks in network play.
    /// </summary>
    private float m_checkConnectionPeriod = 5f;
    /// <summary>
    /// Cleared by EndGameplay to stop BeepRoutine before it has played all its beeps.
    /// </summary>
    private bool m_shouldBeep;
    private bool m_isSinglePlayer;
    private System.Collections.Generic.Dictionary<TeamPlayer.IDs, TeamPlayer> m_idToPlayer;
    /// <summary>
    /// Built on first access and cached, so members added to either team after that are not
    /// included.
    /// </summary>
    public System.Collections.Generic.List<TeamPlayer> AllPlayers {
        get {
            if(m_allPlayers == null) {
                m_allPlayers = new System.Collections.Generic.List<TeamPlayer>();
                m_allPlayers.AddRange(LeftTeam.Members);
                m_allPlayers.AddRange(RightTeam.Members);
            }
            return m_allPlayers;
        }
    }

    /// <summary>
    /// A live GameFlowController takes priority; otherwise the value Start derived from whether a
    /// NetworkManager exists in the scene is used.
    /// </summary>
    public bool IsSinglePlayer {
        get {
            if(GameFlowController.Instance != null) {
                return GameFlowController.Instance.IsSinglePlayer;
            }
            return m_isSinglePlayer;
        }
    }

    /// <summary>
    /// Includes inactive child players because of the true argument. Dictionary.Add throws if two
    /// players share an ID, and GetPlayerByID throws a NullReferenceException if it is called
    /// before this has run.
    /// </summary>
    public void FillIdToPlayerDictionary() {
        m_idToPlayer = new System.Collections.Generic.Dictionary<TeamPlayer.IDs, TeamPlayer>();
        TeamPlayer[] leftPlayers = LeftTeam.GetComponentsInChildren<TeamPlayer>(true);
        TeamPlayer[] rightPlayers = RightTeam.GetComponentsInChildren<TeamPlayer>(true);
        for(int i = 0; i < leftPlayers.Length; i++) {
            TeamPlayer player = leftPlayers[i];
            m_idToPlayer.Add(player.ID, player);
        }
        for(int i = 0; i < rightPlayers.Length; i++) {
            TeamPlayer player2 = rightPlayers[i];
            m_idToPlayer.Add(player2.ID, player2);
        }
    }

    public TeamPlayer GetPlayerByID(TeamPlayer.IDs p_id) {
        if(m_idToPlayer.ContainsKey(p_id)) {
            return m_idToPlayer[p_id];
        }
        return null;
    }

    private void Awake() {
        if(Instance == null) {
            Instance = this;
        }
        // Unity ignores targetFrameRate while vSyncCount is above zero, so VSync is turned off
        // first to force the 8 fps debug rate.
        if(DebugLowFps) {
            UnityEngine.QualitySettings.vSyncCount = 0;
            UnityEngine.Application.targetFrameRate = 8;
        }
        else {
            UnityEngine.Application.targetFrameRate = 60;
        }
        m_fsm = GetComponent<PlayMakerFSM>();
        if(GameFlowController.Instance != null) {
            m_isSinglePlayer = GameFlowController.Instance.IsSinglePlayer;
        }
    }

    private void OnDisable() {
        var dictionary = new System.Collections.Generic.Dictionary<string, string>();
        // The key is "SinglePlayer" or "MultiPlayer" and the value is always "End", so each match
        // end sends one entry for its mode.
        string text = (!this.IsSinglePlayer) ? "MultiPlayer" : "SinglePlayer";
        dictionary.Add(text, "End");
        OmnitureWrapper.TrackCustomEvent("Copa Toon 2014", dictionary);
    }

    private void Start() {
        // Without a GameFlowController the mode is inferred here: no NetworkManager object in the
        // scene means single player.
        if(GameFlowController.Instance == null) {
            m_isSinglePlayer = (UnityEngine.Object.FindObjectOfType(typeof(NetworkManager)) == null);
        }
        GameClock.SetUp(GameDuration, GameEndingWarning);
        m_gameTimeEnded = false;
        m_gameEnded = false;
        m_gameEndWarned = false;
        m_kickoffTeam = LeftTeam;
        UnityEngine.GameObject ballObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(BallPrefab);
        ballObject.SetActive(true);
        ballObject.name = "Ball";
        // The ball gets the local physics component in single player and the network-synchronised
        // one otherwise.
        if(IsSinglePlayer) {
            ballObject.AddComponent<Ball>();
        }
        else {
            ballObject.AddComponent<NetworkBall>();
        }
        // Only network play selects an opponent, so its gizmo is removed in single player;
        // ChangeSelectedOpponent is only called on the network path.
        if(IsSinglePlayer) {
            UnityEngine.Object.DestroyObject(SelectedOpponentGizmo.gameObject);
        }
    }

    private void Update() {
        // Only single player detects time-up here, and m_gameTimeEnded makes GoldenGoalStart run
        // once.
        if(this.IsSinglePlayer && !m_gameTimeEnded && GameClock.TimesUp()) {
            GoldenGoalStart();
        }
        if(!m_gameEndWarned && GameClock.GameIsEnding()) {
            m_gameEndWarned = true;
            GameEndWarning();
        }
        // The timer runs every frame but is only checked and reset in network play; with a 5 s
        // period, a lost connection is detected at most about 5 s after it drops.
        m_checkConnectionTime += UnityEngine.Time.deltaTime;
        if(!this.IsSinglePlayer && m_checkConnectionTime > m_checkConnectionPeriod) {
            m_checkConnectionTime = 0f;
            if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
                Disconnect(true);
            }
        }
        if(HasDisconnectedOnLoading) {
            Disconnect(false);
        }
    }

    private void CheckCheatMode() {
        if(CheatModeEnabled) {
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.U)) {
                AchievementController.DebugAchievements();
            }
        }
        else {
            if(m_IDKFAtimeout <= 0f || (UnityEngine.Input.anyKeyDown && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.I) && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.D) && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K) && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F) && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.A))) {
                m_IDKFAtimeout = 3f;
                m_IDKFAstring = string.Empty;
            }
            m_IDKFAtimeout -= UnityEngine.Time.deltaTime;
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.I)) {
                m_IDKFAstring = "i";
                m_IDKFAtimeout = 3f;
            }
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.D)) {
                if(m_IDKFAstring.Equals("i")) {
                    m_IDKFAstring += "d";
                    m_IDKFAtimeout = 3f;
                }
                else {
                    m_IDKFAstring = string.Empty;
                }
            }
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K)) {
                if(m_IDKFAstring.Equals("id")) {
                    m_IDKFAstring += "k";
                    m_IDKFAtimeout = 3f;
                }
                else {
                    m_IDKFAstring = string.Empty;
                }
            }
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F)) {
                if(m_IDKFAstring.Equals("idk")) {
                    m_IDKFAstring += "f";
                    m_IDKFAtimeout = 3f;
                }
                else {
                    m_IDKFAstring = string.Empty;
                }
            }
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.A)) {
                if(m_IDKFAstring.Equals("idkf")) {
                    m_IDKFAstring += "a";
                    m_IDKFAtimeout = 3f;
                }
                else {
                    m_IDKFAstring = string.Empty;
                }
            }
            if(m_IDKFAstring.Equals("idkfa")) {
                CheatModeEnabled = true;
                UnityEngine.Debug.Log("Cheat mode enabled.");
            }
        }
    }

    /// <summary>
    /// Single player puts the local templates on all players. Network play puts local templates
    /// only on PlayerTeam and the network templates on the opposing team, whose players are driven
    /// by remote updates.
    /// </summary>
    public void SetupPlayersFSMs() {
        if(this.IsSinglePlayer) {
            for(int i = 0; i < AllPlayers.Count; i++) {
                TeamPlayer player = AllPlayers[i];
                if(player.IsGoalKeeper) {
                    player.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.GoalkeeperFsmTemplate);
                }
                else {
                    player.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.FieldPlayerFsmTemplate);
                }
            }
        }
        else {
            for(int i = 0; i < PlayerTeam.Members.Count; i++) {
                TeamPlayer localPlayer = PlayerTeam.Members[i];
                if(localPlayer.IsGoalKeeper) {
                    localPlayer.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.GoalkeeperFsmTemplate);
                }
                else {
                    localPlayer.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.FieldPlayerFsmTemplate);
                }
            }
            Team opponent = PlayerTeam.GetOpposingTeam();
            for(int i = 0; i < opponent.Members.Count; i++) {
                TeamPlayer remotePlayer = opponent.Members[i];
                if(remotePlayer.IsGoalKeeper) {
                    remotePlayer.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.NetworkGoalkeeperFsmTemplate);
                }
                else {
                    remotePlayer.GetComponent<PlayMakerFSM>().SetFsmTemplate(FsmMaster.Instance.NetworkFieldPlayerFsmTemplate);
                }
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old AiController may still be attached
    /// while the new components are added. EndGameplay later reads the PlayerTeamAiController, and
    /// in single player the ComputerTeamAiController, so this must run before it.
    /// </summary>
    public void SetupAiControllers() {
        UnityEngine.Object.Destroy(LeftTeam.gameObject.GetComponent<AiController>());
        UnityEngine.Object.Destroy(RightTeam.gameObject.GetComponent<AiController>());
        if(this.IsSinglePlayer) {
            PlayerTeam.gameObject.AddComponent<PlayerTeamAiController>();
            PlayerTeam.GetOpposingTeam().gameObject.AddComponent<ComputerTeamAiController>();
            return;
        }
        PlayerTeam.gameObject.AddComponent<PlayerTeamAiController>();
    }

    public void SetupTeamPlayerData() {
        TeamPlayerDataController.GameType aGameType = TeamPlayerDataController.GameType.None;
        // The initial None is always overwritten: network play uses Multiplayer data and single
        // player uses MobileSingle data.
        aGameType = (!this.IsSinglePlayer) ? TeamPlayerDataController.GameType.Multiplayer : TeamPlayerDataController.GameType.MobileSingle;
        for(int i = 0; i < AllPlayers.Count; i++) {
            TeamPlayer player = AllPlayers[i];
            // Captain is tested before goalkeeper, so a player flagged as both gets captain data.
            if(player.IsCaptain) {
                player.PlayerData = TeamPlayerDataController.GetCaptainData(aGameType);
            }
            else if(player.IsGoalKeeper) {
                player.PlayerData = TeamPlayerDataController.GetGoalkeeperData(aGameType);
            }
            else {
                player.PlayerData = TeamPlayerDataController.GetMinionData(aGameType);
            }
        }
    }

    public void ContinueGameAfterInstructions() {
        InputController.Enable();
        SendFSMEvent(GameControllerEvents.CameraAnimationFinished);
    }

    /// <summary>
    /// The keyboard instructions are shown at most once per match, and in single player only after
    /// the tutorial has been seen. Input stays disabled until ContinueGameAfterInstructions runs.
    /// </summary>
    public void ShowInstructionsAfterIntro() {
        if(!m_instructionsShown && (!this.IsSinglePlayer || GameFlowController.Instance.TutorialDisplayed)) {
            m_instructionsShown = true;
            InGameInstructions.Show();
        }
        InputController.Disable();
        // On the first single-player match the tutorial flag is set and the mobile instructions
        // open. The FSM does not get CameraAnimationFinished until ContinueGameAfterInstructions
        // is called.
        if(this.IsSinglePlayer && !GameFlowController.Instance.TutorialDisplayed) {
            GameFlowController.Instance.TutorialDisplayed = true;
            MobileInGameInstructions.gameObject.SetActive(true);
        }
        else {
            ContinueGameAfterInstructions();
        }
    }

    public void HideInstructionsAfterKickoff() {
        if(m_instructionsShown) {
            InGameInstructions.Hide();
        }
    }

    /// <summary>
    /// The ball starts with the kicking-off team's captain. Input is enabled with a flag that is
    /// true only when the local team kicks off.
    /// </summary>
    public void SetKickOffPosition() {
        Team kickoffTeam = GetKickoffTeam();
        if(PlayerTeam == kickoffTeam) {
            Ball.Instance.SetOwner(kickoffTeam.Captain);
        }
        PlayerTeam.SetState(Team.States.KICKOFF);
        bool kickOffOnMyTeam = kickoffTeam == PlayerTeam;
        PlayerTeam.StartPositions(kickOffOnMyTeam);
        PlayerTeam.GetOpposingTeam().StartPositions(!kickOffOnMyTeam);
        ChangeSelectedPlayer(PlayerTeam.Captain);
        InputController.Enable(kickoffTeam == PlayerTeam);
        if(this.IsSinglePlayer) {
            // The argument is true when the computer team kicks off, so its captain takes the
            // ball.
            SinglePlayerSetkickoffPosition(!(kickoffTeam == PlayerTeam));
        }
        else {
            ChangeSelectedOpponent(PlayerTeam.GetOpposingTeam().Captain);
            if(kickoffTeam != PlayerTeam) {
                Ball.Instance.SetOwner(PlayerTeam.GetOpposingTeam().Captain);
            }
        }
    }

    private void SinglePlayerSetkickoffPosition(bool p_attacking) {
        Team otherTeam = PlayerTeam.GetOpposingTeam();
        if(p_attacking) {
            Ball.Instance.SetOwner(otherTeam.Captain);
            PlayerTeam.SetState(Team.States.KICKOFF);
        }
        otherTeam.SetState(Team.States.KICKOFF);
        otherTeam.StartPositions(p_attacking);
    }

    /// <summary>
    /// Only the local team can start a kick-off, and only while a key is held. In network play the
    /// opponent gets InputReceived through OnKickOffInputReceived.
    /// </summary>
    public void StartGameWithInput() {
        if(PlayerTeam == GetKickoffTeam() && UnityEngine.Input.anyKey) {
            SendFSMEvent(GameControllerEvents.InputReceived);
            UpdateTeamStates(PlayerTeam);
            if(!this.IsSinglePlayer) {
                NetworkManager.Instance.SendKickOffInput();
            }
        }
    }

    public void OnKickOffInputReceived(bool p_success) {
        SendFSMEvent(GameControllerEvents.InputReceived);
    }

    /// <summary>
    /// Without a GameFlowController, fixed default teams are loaded so the scene still runs. In
    /// network play, player one always controls LeftTeam.
    /// </summary>
    public void SetupTeams() {
        if(GameFlowController.Instance != null) {
            if(GameFlowController.Instance.PlayerIsLeftTeam) {
                LeftTeam.LoadTeam(GameFlowController.Instance.PlayerTeam.Team, GameFlowController.Instance.PlayerTeam.Captain);
                RightTeam.LoadTeam(GameFlowController.Instance.OpponentTeam.Team, GameFlowController.Instance.OpponentTeam.Captain);
            }
            else {
                RightTeam.LoadTeam(GameFlowController.Instance.PlayerTeam.Team, GameFlowController.Instance.PlayerTeam.Captain);
                LeftTeam.LoadTeam(GameFlowController.Instance.OpponentTeam.Team, GameFlowController.Instance.OpponentTeam.Captain);
            }
        }
        else {
            UnityEngine.Debug.Log("Selecting scene default teams - no GameFlowController found");
            LeftTeam.LoadTeam(GameMapper.TeamName.AdventureTime, GameMapper.CharacterName.Finn);
            RightTeam.LoadTeam(GameMapper.TeamName.Ben10, GameMapper.CharacterName.Ben);
        }
        if(!this.IsSinglePlayer) {
            PlayerTeam = ((!NetworkManager.Instance.IsPlayerOne) ? RightTeam : LeftTeam);
            NetworkTeamUpdate.Instance.SetTeams(PlayerTeam, PlayerTeam.GetOpposingTeam());
            // These handlers are removed in OnDestroy.
            NetworkManager.Instance.onGoalResponse += NetworkGoal;
            NetworkManager.Instance.onKickOffInput += OnKickOffInputReceived;
        }
    }

    public void SetupStadium() {
        if(GameFlowController.Instance != null) {
            // An unset stadium (the enum default) falls back to Amazonas.
            GameMapper.Stadium anStadium = (GameFlowController.Instance.Stadium == default(GameMapper.Stadium)) ? GameMapper.Stadium.Amazonas : GameFlowController.Instance.Stadium;
            UnityEngine.LightmapSettings.lightmaps = GameMapper.Instance.LoadLightmaps(anStadium, false);
            GameFlowController.Instance.SetLevelSong(GameMapper.Instance.LoadStadiumMusic(anStadium));
            UnityEngine.RenderSettings.ambientLight = GameMapper.Instance.GetStadiumAmbientColor(anStadium);
            UnityEngine.Texture aTexture = GameMapper.Instance.GetStadiumGrassTexture(anStadium);
            StadiumGrass.material.SetTexture("_DetailTex", aTexture);
        }
        else {
            UnityEngine.Debug.LogWarning("[SetupStadium] Warning: GameFlowController not found. Loading Amazonas Lightmaps");
            UnityEngine.LightmapSettings.lightmaps = GameMapper.Instance.LoadLightmaps(GameMapper.Stadium.Amazonas, false);
        }
    }

    /// <summary>
    /// Setting m_gameEnded after LeaveMatch keeps a later connection check or disconnect callback
    /// from showing the disconnect pop-up.
    /// </summary>
    public void EndGame() {
        GameFlowController.Instance.SetEndMatchScores(m_leftTeamScore, m_rightTeamScore);
        GameFlowController.Instance.EndMatch();
        if(!this.IsSinglePlayer) {
            NetworkTeamUpdate.Instance.Stop();
            NetworkManager.Instance.LeaveMatch();
        }
        m_gameEnded = true;
        GameProfileController.Instance.SaveProfile();
    }

    /// <summary>
    /// Stops the beeps, clock, AI and ball before scores are compared.
    /// </summary>
    public void EndGameplay() {
        m_shouldBeep = false;
        GameClock.EndGame();
        GameEventController.FireEvent(GameEventType.MatchFinished, new object[0]);
        PlayerTeam.GetComponent<PlayerTeamAiController>().enabled = false;
        if(this.IsSinglePlayer) {
            PlayerTeam.GetOpposingTeam().GetComponent<ComputerTeamAiController>().enabled = false;
        }
        Ball.Instance.enabled = false;
        int playerScore = 0;
        int computerScore = 0;
        if(PlayerTeam.IsLeftTeam) {
            playerScore = m_leftTeamScore;
            computerScore = m_rightTeamScore;
        }
        else {
            playerScore = m_rightTeamScore;
            computerScore = m_leftTeamScore;
        }
        // Only a strictly higher score counts as a win, so a draw fires MatchLost. Win counters
        // and PerfectMatchWon (opponent on 0) apply only to network play.
        if(playerScore > computerScore) {
            if(!IsSinglePlayer && GameProfileController.Instance != null) {
                GameProfileController.Instance.Data.MatchesWonMultiplayer++;
                GameProfileController.Instance.SaveProfile();
                if(computerScore == 0) {
                    GameEventController.FireEvent(GameEventType.PerfectMatchWon, new object[0]);
                }
            }
            GameEventController.FireEvent(GameEventType.MatchWon, new object[0]);
        }
        else {
            GameEventController.FireEvent(GameEventType.MatchLost, new object[0]);
        }
        CNGameTracking.SendScore(GameProfileController.Instance.Data.RankPoints);
    }

    /// <summary>
    /// Makes whoever holds the ball pass it, which ends a kick-off that is waiting for input.
    /// </summary>
    public void ForceKickoff() {
        if(Ball.Instance.GetOwner() != null) {
            Ball.Instance.GetOwner().Pass();
        }
    }

    public Team GetKickoffTeam() {
        return m_kickoffTeam;
    }

    public void DoEndingCutscene() {
        // During golden goal the ending is played by the GoldenGoalEnding cutscene from
        // SetupGoalCutscene, so it is skipped here.
        if(!GoldenGoalActive) {
            CutsceneController.Instance.StartCutscene(CutsceneController.CutsceneType.Ending, GameMapper.TeamName.None, GameMapper.CharacterName.None, true);
        }
    }

    public void SetupGoalCutscene(bool p_scorerIsMe) {
        UnityEngine.Debug.Log("golden goal: " + GoldenGoalActive);
        if(CutsceneController.Instance != null) {
            TeamPlayer anScorer = Ball.Instance.LastBallPosession;
            GameMapper.TeamName aTeamName = anScorer.CurrentTeam.GetName();
            bool scorerIsLeft = false;
            // The scorer's side comes from the local player's side. Example: local player on the
            // left and p_scorerIsMe false gives scorerIsLeft false.
            scorerIsLeft = ((!p_scorerIsMe) ? (!GameFlowController.Instance.PlayerIsLeftTeam) : GameFlowController.Instance.PlayerIsLeftTeam);
            m_goldenGoalWasLeft = scorerIsLeft;
            if(GoldenGoalActive) {
                CutsceneController.Instance.StartCutscene(CutsceneController.CutsceneType.GoldenGoalEnding, aTeamName, anScorer.Character, scorerIsLeft);
            }
            else {
                CutsceneController.Instance.StartCutscene(CutsceneController.CutsceneType.Goal, aTeamName, anScorer.Character, scorerIsLeft);
            }
        }
    }

    /// <summary>
    /// A null argument picks the team-mate nearest the ball. Reselecting the same player returns
    /// early, so the gizmo animation does not restart.
    /// </summary>
    public void ChangeSelectedPlayer(TeamPlayer p_player = null) {
        TeamPlayer newPlayer = null;
        if(p_player == null) {
            newPlayer = PlayerTeam.GetNearestTeamPlayerFromBall(SelectedPlayer);
        }
        else {
            newPlayer = p_player;
        }
        if(newPlayer == SelectedPlayer) {
            return;
        }
        // Clears input held by the previously selected player so it does not keep acting on the
        // last command.
        if(SelectedPlayer != null) {
            SelectedPlayer.ResetInput();
        }
        InputController.SelectedPlayer = newPlayer;
        SelectedPlayer = newPlayer;
        // The gizmo is reparented to the new player and keeps its local height, so it sits at the
        // same height above any player.
        float gizmoHeight = SelectedGizmo.transform.localPosition.y;
        SelectedGizmo.parent = newPlayer.transform;
        SelectedGizmo.transform.localPosition = new UnityEngine.Vector3(0f, gizmoHeight, 0f);
        SelectedGizmo.GetComponentInChildren<UnityEngine.Animation>().Play();
    }

    /// <summary>
    /// A null argument or the current opponent leaves the selection unchanged.
    /// </summary>
    public void ChangeSelectedOpponent(TeamPlayer p_player = null) {
        if(p_player == null || SelectedOpponent == p_player) {
            return;
        }
        SelectedOpponent = p_player;
        float gizmoHeight = SelectedOpponentGizmo.transform.localPosition.y;
        SelectedOpponentGizmo.parent = SelectedOpponent.transform;
        SelectedOpponentGizmo.transform.localPosition = new UnityEngine.Vector3(0f, gizmoHeight, 0f);
        SelectedOpponentGizmo.GetComponentInChildren<UnityEngine.Animation>().Play();
    }

    /// <summary>
    /// With no attacking team, both teams go neutral; otherwise the given team attacks and its
    /// opponent defends.
    /// </summary>
    public void UpdateTeamStates(Team p_attackingTeam = null) {
        if(p_attackingTeam == null) {
            LeftTeam.SetState(Team.States.NEUTRAL);
            RightTeam.SetState(Team.States.NEUTRAL);
        }
        else {
            p_attackingTeam.SetState(Team.States.ATTACKING);
            p_attackingTeam.GetOpposingTeam().SetState(Team.States.DEFENDING);
        }
    }

    private void GameEndWarning() {
        m_shouldBeep = true;
        StartCoroutine(BeepRoutine(GameEndingWarning));
        EndGameWarning.SendMessage("OnClick");
    }

    /// <summary>
    /// Plays one beep per second. The count is the float rounded up: 5.5 gives iterations 0 to 5,
    /// so 6 beeps. The loop stops early once m_shouldBeep is false.
    /// </summary>
    private System.Collections.IEnumerator BeepRoutine(float p_beeps) {
        for(int i = 0; i < p_beeps; i++) {
            if(m_shouldBeep) {
                MasterAudio.PlaySoundAndForget("sfx_ending_warning", 1f, null, 0f, null);
                yield return new UnityEngine.WaitForSeconds(1f);
            }
            else {
                break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Network play waits for the opponent before continuing; single player continues at once
    /// through ReceiveChangeState.
    /// </summary>
    public void SendKickoffReady() {
        if(!this.IsSinglePlayer) {
            NetworkManager.Instance.SendWaitingOpponent();
            UIController.Instance.ShowWaitingOpponent();
        }
        else {
            ReceiveChangeState();
        }
    }

    /// <summary>
    /// In network play, interpolation resumes from the current network time so time spent waiting
    /// is not treated as missed updates. Input is enabled only for the team that kicks off.
    /// </summary>
    public void ReceiveChangeState() {
        if(!this.IsSinglePlayer) {
            NetworkTeamUpdate.Instance.Resume();
            NetworkTeamUpdate.Instance.LastSyncronizedTime = TimeManager.Instance.NetworkTime;
            UIController.Instance.HideWaitingOpponent();
            UnityEngine.Debug.Log("INTERPOLATION BEGIN");
            InputController.Enable(GetKickoffTeam() == PlayerTeam);
        }
        SendFSMEvent(GameControllerEvents.CameraAnimationFinished);
        AdvertisingController.StartFadeAdvertising();
    }

    /// <summary>
    /// GameTimeEnded is always sent. Golden goal starts only on a tie, so the next goal decides the
    /// match.
    /// </summary>
    public void GoldenGoalStart() {
        SendFSMEvent(GameControllerEvents.GameTimeEnded);
        m_gameTimeEnded = true;
        if(m_rightTeamScore == m_leftTeamScore) {
            if(VoiceOverController.Instance != null) {
                VoiceOverController.Instance.PlayVO(VoiceOverController.Type.GoldenGoal);
            }
            GoldenGoalActive = true;
        }
    }

    /// <summary>
    /// While golden goal is active, GameTimeEnded is not sent again; the golden goal cutscene ends
    /// the match.
    /// </summary>
    public void GameEnd() {
        if(!GoldenGoalActive) {
            SendFSMEvent(GameControllerEvents.GameTimeEnded);
        }
        m_gameEnded = true;
    }

    /// <summary>
    /// A true argument means the local connection was lost, and a false one means the opponent
    /// left; only the message differs. The whole method does nothing in single player or after the
    /// match has ended.
    /// </summary>
    public void Disconnect(bool p_selDisconnect = false) {
        if(!this.IsSinglePlayer) {
            if(!m_gameEnded) {
                SendFSMEvent(GameControllerEvents.Disconnect);
                if(p_selDisconnect) {
                    UIController.Instance.ShowPopUp(UIController.PopUpType.Warning, null, UIController.UIScreen.MainMenu, UIController.UIScreen.MainMenu, Localization.Get("warning_message_disconnected"), "btn_quit", "btn_newmatch");
                }
                else {
                    UIController.Instance.ShowPopUp(UIController.PopUpType.Warning, null, UIController.UIScreen.MainMenu, UIController.UIScreen.MainMenu, Localization.Get("warning_opponent_disconnected"), "btn_quit", "btn_newmatch");
                }
                NetworkTeamUpdate.Instance.Stop();
                NetworkManager.Instance.LeaveMatch();
                m_gameEnded = true;
            }
        }
    }

    /// <summary>
    /// In single player the ball entering RightGoal scores for LeftTeam, and the team that conceded
    /// kicks off next. Example: ball in RightGoal, so LeftTeam scored, RightTeam kicks off and the
    /// left score goes up by one.
    /// </summary>
    public void ScoreGoal(Goal p_goal) {
        if(this.IsSinglePlayer) {
            Team teamScored = (p_goal == RightGoal) ? LeftTeam : RightTeam;
            m_kickoffTeam = teamScored.GetOpposingTeam();
            bool leftScored = false;
            if(m_kickoffTeam == LeftTeam) {
                m_rightTeamScore++;
            }
            else {
                leftScored = true;
                m_leftTeamScore++;
            }
            OnGoal(leftScored);
        }
        else if(!(p_goal == LeftGoal && PlayerTeam == RightTeam) && !(p_goal == RightGoal && PlayerTeam == LeftTeam)) {
            NetworkManager.Instance.SendGoal();
        }
    }

    public void HidePauseMenu() {
        if(PauseMenuMobile != null) {
            PauseMenuMobile.SetActive(false);
        }
    }

    public void DisplayPauseMenu() {
        if(PauseMenuMobile != null) {
            PauseMenuMobile.SetActive(true);
        }
    }

    /// <summary>
    /// Scores come from the network rather than being counted here. The team that conceded kicks
    /// off, so the opponent kicks off after a local goal.
    /// </summary>
    public void NetworkGoal(int p_leftScore, int p_rightScore, bool p_myGoal) {
        m_leftTeamScore = p_leftScore;
        m_rightTeamScore = p_rightScore;
        m_kickoffTeam = ((!p_myGoal) ? PlayerTeam : PlayerTeam.GetOpposingTeam());
        OnGoal(p_myGoal);
    }

    /// <summary>
    /// Writes scores into the FSM from the local player's view. Example: local player on the right
    /// with left 1 and right 2 gives MyTeamScore 2 and OpponentTeamScore 1. Needs a
    /// GameFlowController.
    /// </summary>
    private void OnGoal(bool p_scorerIsMe = false) {
        if(GameFlowController.Instance.PlayerIsLeftTeam) {
            m_fsm.FsmVariables.GetFsmInt("MyTeamScore").Value = m_leftTeamScore;
            m_fsm.FsmVariables.GetFsmInt("OpponentTeamScore").Value = m_rightTeamScore;
        }
        else {
            m_fsm.FsmVariables.GetFsmInt("MyTeamScore").Value = m_rightTeamScore;
            m_fsm.FsmVariables.GetFsmInt("OpponentTeamScore").Value = m_leftTeamScore;
        }
        // The cutscene is set up before GoalScored is sent, so the FSM's goal state finds it
        // already chosen.
        SetupGoalCutscene(p_scorerIsMe);
        SendFSMEvent(GameControllerEvents.GoalScored);
        TeamPlayer anPlayer = Ball.Instance.LastBallPosession;
        // Network-play goal statistics count only goals scored by the local player, and they are
        // credited to the player who last held the ball.
        if(GameProfileController.Instance != null && p_scorerIsMe && !this.IsSinglePlayer) {
            GameProfileController.Instance.Data.GoalsScoredMultiplayer++;
            if(anPlayer.Character == GameMapper.CharacterName.Minion) {
                GameProfileController.Instance.Data.GoalsScoredWithMinionsInMultiplayer++;
            }
            if(GoldenGoalActive) {
                GameProfileController.Instance.Data.MultiplayerMatchesWonByGoldenGoal++;
            }
            GameProfileController.Instance.SaveProfile();
        }
        GameEventController.FireEvent(GameEventType.GoalScored, new object[] {
            anPlayer
        });
    }

    public int GetScore(bool p_left) {
        return p_left ? m_leftTeamScore : m_rightTeamScore;
    }

    /// <summary>
    /// Opposite flags cancel: left plus right gives no sideways movement. The vector is not
    /// normalised, so left plus up gives (-1, 0, 1).
    /// </summary>
    public void HandleMove(bool p_left, bool p_right, bool p_up, bool p_down) {
        UnityEngine.Vector3 moveDirection = UnityEngine.Vector3.zero;
        if(p_left) {
            moveDirection += UnityEngine.Vector3.left;
        }
        if(p_right) {
            moveDirection += UnityEngine.Vector3.right;
        }
        if(p_up) {
            moveDirection += UnityEngine.Vector3.forward;
        }
        if(p_down) {
            moveDirection += UnityEngine.Vector3.back;
        }
        HandleMove(moveDirection);
    }

    public void HandleMove(UnityEngine.Vector3 p_direction) {
        if(SelectedPlayer != null) {
            SelectedPlayer.HandleMove(p_direction);
        }
    }

    public void HandleButton0(bool p_keyDown, bool p_keyUp) {
        if(SelectedPlayer != null) {
            SelectedPlayer.HandleButton0(p_keyDown, p_keyUp);
        }
    }

    /// <summary>
    /// With the ball, the button goes to the player. Without it, pressing the button switches to
    /// the player nearest the ball, unless a pass is travelling to a team-mate; this keeps the
    /// selection on the pass receiver.
    /// </summary>
    public void HandleButton1(bool p_keyDown, bool p_keyUp) {
        if(SelectedPlayer != null) {
            if(SelectedPlayer.IsBallOwner) {
                SelectedPlayer.HandleButton1(p_keyDown, p_keyUp);
            }
            else if(p_keyDown) {
                if(TeamPlayer.CurrentPassTarget == null || TeamPlayer.CurrentPassTarget.CurrentTeam != PlayerTeam) {
                    ChangeSelectedPlayer(null);
                }
            }
        }
    }

    public void PlayVictoryMusic() {
        if(GameFlowController.Instance.IsSinglePlayer) {
            // A cup match index of 2 or higher plays the champion cue instead of the normal
            // victory cue.
            if(GameFlowController.Instance.CurrentCupMatch >= 2) {
                MasterAudio.PlaySoundAndForget("cutscene_champion", 1f, null, 0f, null);
            }
            else {
                MasterAudio.PlaySoundAndForget("cutscene_victory", 1f, null, 0f, null);
            }
        }
        else {
            MasterAudio.PlaySoundAndForget("cutscene_victory", 1f, null, 0f, null);
        }
    }

    /// <summary>
    /// Runs while the goal cutscene covers the screen, so the camera and players can be moved to
    /// the kick-off without being seen.
    /// </summary>
    public void GoalCutsceneFilledScreen() {
        if(GoldenGoalActive) {
            CutsceneController.Instance.GoldenGoalAnimationFilledScreen();
        }
        else {
            GameplayCamera.SetPosition(GetKickoffTeam().CaptainKickOffPosition.position);
            SetKickOffPosition();
        }
    }

    /// <summary>
    /// The enum name is sent as the event name, so the FSM's event names must match the enum
    /// members exactly.
    /// </summary>
    public void SendFSMEvent(GameControllerEvents p_event) {
        m_fsm.SendEvent(p_event.ToString());
    }

    private void OnDestroy() {
        NetworkManager.Instance.onGoalResponse -= NetworkGoal;
        NetworkManager.Instance.onKickOffInput -= OnKickOffInputReceived;
    }
}
