/*
 * Runs the match's scripted sequences (intro, goal replay, full-time ending and golden-goal
 * ending) by playing Unity Animation clips and switching the stadium props, background, HUD and
 * gameplay camera around them. StartCutscene stores the type and clip name in shared fields and
 * starts playback. Update then polls the Animation components each frame and calls CutsceneEnded
 * once the relevant clips stop, which hands control back to GameController. Only one cutscene runs
 * at a time, except that Ending may replace one already playing. The golden goal runs as a
 * coroutine that plays the goal clip, waits for a signal that the screen is covered, then switches
 * to the ending clip.
 */
using UnityEngine;
using System.Collections;

public class CutsceneController : MonoBehaviour {

    public enum CutsceneType{
        None,
        Intro,
        Goal,
        Ending,
        GoldenGoalEnding
    }
    
    //Replay stuff
    public Animation AnimationHolder;
    public Animation GoalAnimationHolder;
    public AnimationClip IntroAnim;
    public AnimationClip GoalAnimLeft;
    public AnimationClip GoalAnimRight;
    public AnimationClip EndAnim;
    public GameObject LeftGoalObjectsRoot;
    public GameObject RightGoalObjectsRoot;
    public Texture LeftGoalTex;
    public Texture RightGoalTex;

    public UIHUDController Hud;

    //Stadium Objects
    public GameObject CompleteStadiumBase;
    public GameObject CompleteStadiumField;
    public GameObject CompleteStadiumGlobe;
    public GameObject CompleteStadiumHull;
    public GameObject CompleteStadiumEffects;

    public GameObject AmazonasBG;
    public GameObject RioBG;
    public GameObject SampaBG;
    /// <summary>
    /// Background for the current stadium. LoadSceneProps chooses it, the intro and endings show
    /// it, and it is hidden once the intro finishes.
    /// </summary>
    private GameObject m_currentBG;

    //information for cutscene (updated every time a new one starts)
    private Transform m_lastGoalScorer;
    private CutsceneType m_lastType;
    private string m_lastAnimName;
    /// <summary>
    /// True from StartCutscene until CutsceneEnded. Update only polls while it is set, and
    /// StartCutscene turns away non-Ending requests while it is true.
    /// </summary>
    private bool m_animationPlaying;

    private Camera m_gameplayCamera;

    /// <summary>
    /// Set by GoldenGoalAnimationFilledScreen. GoldenGoalRoutine waits on it before it swaps the
    /// goal clip for the ending.
    /// </summary>
    private bool m_goldenGoalAnimationFilledScreen = false;

    public static CutsceneController Instance;

    private CutsceneCharacters m_leftTeamChars;
    private CutsceneCharacters m_rightTeamChars;

    void Awake() {
        // Only the first instance to wake becomes the singleton. Later ones still run but are not
        // reachable through Instance.
        if (Instance == null) {
            Instance = this;
        }

        if (m_gameplayCamera == null) {
            m_gameplayCamera = Camera.main;
        }

        if (GameMapper.Instance != null) {
            // Writes the team goal textures into the replay goal objects. When GameMapper is
            // absent this is skipped and the inspector textures stay.
            LeftGoalTex = SetGoalTextures(LeftGoalObjectsRoot, GameMapper.Instance.GetLeftTeamGoalTexture());
            RightGoalTex = SetGoalTextures(RightGoalObjectsRoot, GameMapper.Instance.GetRightTeamGoalTexture());
        }

        if (GameFlowController.Instance != null) {
            LoadSceneProps(GameFlowController.Instance.Stadium);
        }
	}

    /// <summary>
    /// Picks the background for the stadium and activates it, with None falling back to Amazonas. A
    /// value outside these cases keeps whatever m_currentBG already held.
    /// </summary>
    private void LoadSceneProps(GameMapper.Stadium p_stadium) {
        switch (p_stadium) {
            case GameMapper.Stadium.None:
            case GameMapper.Stadium.Amazonas:
                m_currentBG = AmazonasBG;
                break;
            case GameMapper.Stadium.Rio:
                m_currentBG = RioBG;
                break;
            case GameMapper.Stadium.Sampa:
                m_currentBG = SampaBG;
                break;
        }

        m_currentBG.SetActive(true);
    }

    /// <summary>
    /// Sets _MainTex on the renderer's first two shared materials, so every object sharing those
    /// materials changes too. The texture is returned so the caller can store it in the public
    /// field. The renderer needs at least two materials.
    /// </summary>
    private Texture SetGoalTextures(GameObject p_root, Texture p_tex) {
        p_root.GetComponent<Renderer>().sharedMaterials[0].SetTexture("_MainTex", p_tex);
        p_root.GetComponent<Renderer>().sharedMaterials[1].SetTexture("_MainTex", p_tex);
        return p_tex;
    }

    /// <summary>
    /// Goal ends when its clip on GoalAnimationHolder stops. The golden goal plays on both holders
    /// in turn, so it waits until the named ending clip and both goal clips have all stopped. Every
    /// other type watches m_lastAnimName on AnimationHolder.
    /// </summary>
    void Update() {
        if (m_animationPlaying) {
            if (m_lastType == CutsceneType.Goal) {
                if (!GoalAnimationHolder.IsPlaying(m_lastAnimName)) {
                    CutsceneEnded();
                }
            }
            else if (m_lastType == CutsceneType.GoldenGoalEnding) {
                if (!AnimationHolder.IsPlaying("end")
                    && !GoalAnimationHolder.IsPlaying("goal_left_team")
                    && !GoalAnimationHolder.IsPlaying("goal_right_team")) {
                    CutsceneEnded();
                }
            }
            else {
                if (!AnimationHolder.IsPlaying(m_lastAnimName)) {
                    CutsceneEnded();
                }
            }
        }
	}

    /// <summary>
    /// Stops AnimationHolder and runs the normal end handling, and does nothing when no cutscene is
    /// playing. GoalAnimationHolder is left running.
    /// </summary>
    private void AbortCutscene() {
        if (!m_animationPlaying) {
            return;
        }

        AnimationHolder.Stop();
        CutsceneEnded();
    }

    /// <summary>
    /// The playing flag is cleared first so Update stops polling. After the intro, kickoff is
    /// signalled, the full stadium props and background give way to the bare field, and the HUD and
    /// gameplay camera return. After a goal, the replay object is hidden and kickoff resumes. Both
    /// endings only notify GameController with CameraAnimationFinished.
    /// </summary>
    private void CutsceneEnded() {
        m_animationPlaying = false;

        switch (m_lastType) {
            case CutsceneType.Intro:
                GameController.Instance.SendKickoffReady();

                CompleteStadiumBase.SetActive(false);
                CompleteStadiumGlobe.SetActive(false);
                CompleteStadiumHull.SetActive(false);
                CompleteStadiumEffects.SetActive(false);

                CompleteStadiumField.SetActive(true);

                m_currentBG.SetActive(false);
                Hud.Show(true);

                m_gameplayCamera.enabled = true;
                break;
            case CutsceneType.Goal:
                //send event to controller
                GoalAnimationHolder.gameObject.SetActive(false);
                GameController.Instance.SendKickoffReady();
                m_gameplayCamera.enabled = true;
                break;
            case CutsceneType.Ending:
            case CutsceneType.GoldenGoalEnding:
                GameController.Instance.SendFSMEvent(GameControllerEvents.CameraAnimationFinished);
                break;
        }
    }

    private void DoGoalAnimation() {
        GoalAnimationHolder.gameObject.SetActive(true);
        GoalAnimationHolder.Play(m_lastAnimName);
    }

    public void StartCutscene(CutsceneType p_type, GameMapper.TeamName p_team = GameMapper.TeamName.None,
        GameMapper.CharacterName p_goalScorer = GameMapper.CharacterName.None, bool p_goalScorerWasLeft = true) {
        // While a cutscene plays, only Ending can start. It overwrites the running cutscene's type
        // and clip name, so Update then watches the ending clip instead.
        if (m_animationPlaying && (p_type != CutsceneType.Ending)) {
            return;
        }
        else if (m_animationPlaying) {
            Debug.Log("m_lasttype is " + m_lastType + "\n new type is " + p_type);
        }

        //set info for new cutscene
        m_lastType = p_type;
        m_animationPlaying = true;

        //turn off render camera
        if (p_type != CutsceneType.Goal && p_type != CutsceneType.GoldenGoalEnding) {
            m_gameplayCamera.enabled = false;
        }

		switch(p_type){
		case CutsceneType.Intro:
			if (VoiceOverController.Instance != null) {
				VoiceOverController.Instance.PlayVersusVO();
			}
            
			Hud.Hide(true);
            
            m_lastAnimName = IntroAnim.name;
			AnimationHolder.Play(m_lastAnimName);
			break;
		case CutsceneType.Goal:
			if (VoiceOverController.Instance != null) {
				VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Goal);
			}
            
                // The clip follows the scoring side: true picks GoalAnimLeft.
                if(p_goalScorerWasLeft){
				m_lastAnimName = GoalAnimLeft.name;
			}
			else{
				m_lastAnimName = GoalAnimRight.name;
			}
			DoGoalAnimation();
			break;
		case CutsceneType.Ending:
			Hud.Hide(true);

			CompleteStadiumBase.SetActive(true);
			CompleteStadiumGlobe.SetActive(true);
            CompleteStadiumHull.SetActive(true);
            CompleteStadiumEffects.SetActive(true);

			m_currentBG.SetActive(true);

			m_lastAnimName = EndAnim.name;
			AnimationHolder.Play(m_lastAnimName);
			break;
		case CutsceneType.GoldenGoalEnding:
			if (VoiceOverController.Instance != null) {
				VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Goal);
			}

			Hud.Hide(true);
			// m_lastAnimName is not set here. GoldenGoalRoutine sets it to the ending clip when it
			// switches.
			StartCoroutine(GoldenGoalRoutine(p_goalScorerWasLeft));
			break;
		}
    }

    /// <summary>
    /// Plays the scoring side's goal clip and yields each frame until the filled-screen flag is
    /// set. It then shows the stadium props and background, disables the gameplay camera and starts
    /// EndAnim on AnimationHolder.
    /// </summary>
    private IEnumerator GoldenGoalRoutine(bool p_goalScorerWasLeft) {
        string name = string.Empty;
        if (p_goalScorerWasLeft) {
            name = GoalAnimLeft.name;
        }
        else {
            name = GoalAnimRight.name;
        }

        Hud.Hide(true);

        GoalAnimationHolder.gameObject.SetActive(true);
        GoalAnimationHolder.Play(name);

        while (!m_goldenGoalAnimationFilledScreen) {
            yield return null;
        }

        CompleteStadiumBase.SetActive(true);
        CompleteStadiumGlobe.SetActive(true);
        CompleteStadiumHull.SetActive(true);
        CompleteStadiumEffects.SetActive(true);

        m_currentBG.SetActive(true);

        m_gameplayCamera.enabled = false;

        m_lastAnimName = EndAnim.name;
        AnimationHolder.Play(m_lastAnimName);

        yield return null;
    }

    /// <summary>
    /// Signal that lets GoldenGoalRoutine move on from the goal clip to the ending.
    /// </summary>
    public void GoldenGoalAnimationFilledScreen() {
        m_goldenGoalAnimationFilledScreen = true;
    }

    /// <summary>
    /// A captain maps to that team's Captain, and any other scorer maps to Minion1.
    /// LoadCutsceneCharacters must have run first.
    /// </summary>
    private Transform GetGoalScorerTransform(bool p_leftTeam, bool p_wasCaptain) {
        if (p_leftTeam) {
            if (p_wasCaptain) {
                return m_leftTeamChars.Captain;
            }
            else {
                return m_leftTeamChars.Minion1;
            }
        }
        else {
            if (p_wasCaptain) {
                return m_rightTeamChars.Captain;
            }
            else {
                return m_rightTeamChars.Minion1;
            }
        }
    }

    /// <summary>
    /// Instantiates five cutscene prefabs per team through GameMapper (the chosen captain, three
    /// minions and a goalkeeper) and hides them all. Calling it again creates new sets and drops
    /// the references to the old ones.
    /// </summary>
    public void LoadCutsceneCharacters(GameMapper.TeamName p_left, GameMapper.CharacterName p_leftCaptain,
        GameMapper.TeamName p_right, GameMapper.CharacterName p_rightCaptain) {
        //load characters:
        m_leftTeamChars = new CutsceneCharacters();
        //captain
        m_leftTeamChars.Captain = GameMapper.Instance.LoadCutscenePrefab(p_left, p_leftCaptain).transform;
        //minions
        m_leftTeamChars.Minion1 = GameMapper.Instance.LoadCutscenePrefab(p_left, GameMapper.CharacterName.Minion).transform;
        m_leftTeamChars.Minion2 = GameMapper.Instance.LoadCutscenePrefab(p_left, GameMapper.CharacterName.Minion).transform;
        m_leftTeamChars.Minion3 = GameMapper.Instance.LoadCutscenePrefab(p_left, GameMapper.CharacterName.Minion).transform;
        //goalie
        m_leftTeamChars.GoalKeeper = GameMapper.Instance.LoadCutscenePrefab(p_left, GameMapper.CharacterName.Goalkeeper).transform;
        //hide all
        m_leftTeamChars.HideAll();

        m_rightTeamChars = new CutsceneCharacters();
        //captain
        m_rightTeamChars.Captain = GameMapper.Instance.LoadCutscenePrefab(p_right, p_rightCaptain).transform;
        //minions
        m_rightTeamChars.Minion1 = GameMapper.Instance.LoadCutscenePrefab(p_right, GameMapper.CharacterName.Minion).transform;
        m_rightTeamChars.Minion2 = GameMapper.Instance.LoadCutscenePrefab(p_right, GameMapper.CharacterName.Minion).transform;
        m_rightTeamChars.Minion3 = GameMapper.Instance.LoadCutscenePrefab(p_right, GameMapper.CharacterName.Minion).transform;
        //goalie
        m_rightTeamChars.GoalKeeper = GameMapper.Instance.LoadCutscenePrefab(p_right, GameMapper.CharacterName.Goalkeeper).transform;
        //hide all
        m_rightTeamChars.HideAll();
    }

    /// <summary>
    /// Holds one team's cutscene transforms. All five must be set before HideAll runs, since it
    /// touches each one.
    /// </summary>
    [System.Serializable]
    public class CutsceneCharacters {
        public Transform Captain;
        public Transform GoalKeeper;
        public Transform Minion1;
        public Transform Minion2;
        public Transform Minion3;

        public void HideAll() {
            // Each character is moved to (1000, 1000, 1000) and then deactivated.
            Vector3 pos = Vector3.one * 1000.0f;
            Captain.position = pos;
            Captain.gameObject.SetActive(false);

            GoalKeeper.position = pos;
            GoalKeeper.gameObject.SetActive(false);

            Minion1.position = pos;
            Minion1.gameObject.SetActive(false);
            Minion2.position = pos;
            Minion2.gameObject.SetActive(false);
            Minion3.position = pos;
            Minion3.gameObject.SetActive(false);
        }
    }
}
