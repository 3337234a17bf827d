/*
 * Keeps match and cup state across scene loads in one persistent instance: the player and opponent
 * records, stadium, difficulty, single-player cup progress and which side the player is on. A cup
 * starts with SetupCup, which takes its opponents from GameMapper's cup definition. After each
 * match, SetEndMatchScores records scores and the winner, IterateCupGame moves the match index on
 * while in the gameplay scene, and CheckCupGame either prepares the next opponent and stadium or
 * finishes the cup. StartMatch and QuitToMenu both load the loading scene and store the real
 * target, which LoadNextLevel later reads. The settings methods keep the profile's sound and music
 * flags in step with MasterAudio's mutes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameFlowController : MonoBehaviour
{
	[HideInInspector]
	public static GameFlowController Instance;

	public string GameplayLevelName = "gameplay";
	public string MenuLevelName = "lobby";
	public string LoadingLevelName = "loading";

	private TeamMatchInfo m_currentPlayerTeam;
	private TeamMatchInfo m_currentOpponentTeam;
	private TeamMatchInfo m_lastOpponentTeam;

	private int m_difficulty;
	private bool m_isSinglePlayer;

	private GameMapper.Stadium m_currentStadium;
	private List<GameMapper.Stadium> m_cupStadiums;

	private GameMapper.CupDefinition m_currentCupDefinition;
	private int m_currentCupMatchNumber;

	private bool m_playerIsLeftTeam;
	private bool m_isInGameScene;
	private bool m_playerWonMatch;

	private bool m_isMobile = true;

	public Dictionary<GameMapper.CountryName, int> Ranking = new Dictionary<GameMapper.CountryName, int>();
	public bool RankingLoaded;

	public bool TutorialDisplayed;

	private string m_levelToLoadNext;

	private bool m_playlistPlaying;
	private bool m_previousMusicSetting;
	private bool m_previousSfxSetting;

	public TeamMatchInfo PlayerTeam
	{
		get { return m_currentPlayerTeam; }
	}

	public TeamMatchInfo OpponentTeam
	{
		get { return m_currentOpponentTeam; }
	}

	public TeamMatchInfo LastOpponentTeam
	{
		get { return m_lastOpponentTeam; }
	}

	public int Difficulty
	{
		get { return m_difficulty; }
	}

	public bool IsSinglePlayer
	{
		get { return m_isSinglePlayer; }
		set { m_isSinglePlayer = value; }
	}

	public GameMapper.Stadium Stadium
	{
		get { return m_currentStadium; }
	}

	public GameMapper.CupDefinition CurrentCup
	{
		get { return m_currentCupDefinition; }
	}

	public int CurrentCupMatch
	{
		get { return m_currentCupMatchNumber; }
	}

	public bool PlayerIsLeftTeam
	{
		get { return m_playerIsLeftTeam; }
		set { m_playerIsLeftTeam = value; }
	}

	public bool InGame
	{
		get { return m_isInGameScene; }
	}

	public bool PlayerWon
	{
		get { return m_playerWonMatch; }
	}

	public bool IsMobile
	{
		get { return m_isMobile; }
	}

	/// <summary>
	/// One side of a match: team, country, captain and final score, where None values mark a side
	/// that is not set.
	/// </summary>
	[Serializable]
	public class TeamMatchInfo
	{
		public GameMapper.TeamName Team;
		public GameMapper.CountryName Country;
		public GameMapper.CharacterName Captain;
		public int FinalScore;

		public TeamMatchInfo(GameMapper.TeamName p_team, GameMapper.CountryName p_country, GameMapper.CharacterName p_captain)
		{
			Team = p_team;
			Country = p_country;
			Captain = p_captain;
			FinalScore = 0;
		}

		public void ResetInfo()
		{
			Team = GameMapper.TeamName.None;
			Country = GameMapper.CountryName.None;
			Captain = GameMapper.CharacterName.None;
			FinalScore = 0;
		}
	}

	/// <summary>
	/// Reads GameProfileController.Instance, so that controller must already be set when this runs.
	/// </summary>
	void Awake()
	{
		// Create singleton
		if (Instance == null)
		   Instance = this;
		else if (Instance != this)
		   Destroy(gameObject);

		// Don't destroy this object when loading new scene
		DontDestroyOnLoad(this.gameObject);

		ResetGameInfo();

		// ResetGameInfo has just replaced the stadium list with an empty one, so the three cup
		// stadiums must be added after that call or they would be lost.
		m_cupStadiums = new List<GameMapper.Stadium>();
		m_cupStadiums.Add(GameMapper.Stadium.Amazonas);
		m_cupStadiums.Add(GameMapper.Stadium.Rio);
		m_cupStadiums.Add(GameMapper.Stadium.Sampa);
		
		// The mute methods take "mute", so the profile's on/off flags are negated here.
		MuteSfx(!GameProfileController.Instance.Sound);
		MuteMusic(!GameProfileController.Instance.Music);
	}

	void Start()
	{
		StartPlaylist ();
		// These copies are the baseline that ToggleInGameMute restores from.
		m_previousMusicSetting = GameProfileController.Instance.Music;
		m_previousSfxSetting = GameProfileController.Instance.Sound;
	}

	/// <summary>
	/// The opponent and last-opponent records start as a Ben10 team with Argentina and Ben rather
	/// than None, so screens reading them before a match get real values.
	/// </summary>
	void ResetGameInfo()
	{
		m_currentCupDefinition = null;
		m_currentCupMatchNumber = 0;

		m_difficulty = 0;
		m_isSinglePlayer = false;

		m_currentPlayerTeam = new TeamMatchInfo(GameMapper.TeamName.None, GameMapper.CountryName.None, GameMapper.CharacterName.None);
		m_currentOpponentTeam = new TeamMatchInfo(GameMapper.TeamName.Ben10, GameMapper.CountryName.Argentina, GameMapper.CharacterName.Ben);
		m_lastOpponentTeam = new TeamMatchInfo(GameMapper.TeamName.Ben10, GameMapper.CountryName.Argentina, GameMapper.CharacterName.Ben);

		m_currentStadium = GameMapper.Stadium.None;
		m_cupStadiums = new List<GameMapper.Stadium>();

		m_playerIsLeftTeam = true;
	}

	#region GameFlow

	/// <summary>
	/// Uses the player team already stored by SetPlayerTeam, then shuffles the three stadiums.
	/// Index 0 is the first match's stadium, and CheckCupGame reads later indices, so one shuffle
	/// fixes every stadium for the cup.
	/// </summary>
	public void SetupCup()
	{
		SetupCup(m_currentPlayerTeam.Team, m_currentPlayerTeam.Country, m_currentPlayerTeam.Captain);
		CopaToonUtilities.Shuffle<GameMapper.Stadium>(m_cupStadiums);
		m_currentStadium = m_cupStadiums[0];
	}

	/// <summary>
	/// The team needs a cup definition, because GetCupDefinition returns null otherwise and Matches
	/// is read from the result. The first opponent gets country None, while later ones get a random
	/// country in CheckCupGame.
	/// </summary>
	public void SetupCup(GameMapper.TeamName p_team, GameMapper.CountryName p_country, GameMapper.CharacterName p_captain)
	{
		// Setup current player info
		m_currentPlayerTeam = new TeamMatchInfo(p_team, p_country, p_captain);
		m_isSinglePlayer = true;
		m_currentCupMatchNumber = 0;

		// Set first match
		m_currentCupDefinition = GameMapper.Instance.GetCupDefinition(p_team);
		GameMapper.TeamName nextTeam = m_currentCupDefinition.Matches[m_currentCupMatchNumber];

		SetOpponentTeam(nextTeam, GameMapper.CountryName.None, GameMapper.Instance.GetTeamDefinition(nextTeam).CaptainA);

		m_playerIsLeftTeam = true;
	}

	public void SetOpponentTeam(GameMapper.TeamName p_team, GameMapper.CountryName p_country, GameMapper.CharacterName p_captain)
	{
		m_currentOpponentTeam = new TeamMatchInfo(p_team, p_country, p_captain);
	}

	public void SetPlayerTeam(GameMapper.TeamName p_team, GameMapper.CountryName p_country, GameMapper.CharacterName p_captain)
	{
		m_currentPlayerTeam = new TeamMatchInfo(p_team, p_country, p_captain);
	}

	/// <summary>
	/// Moves on only while the gameplay scene is loaded, because InGame is set only when
	/// LoadNextLevelRoutine finishes loading that scene.
	/// </summary>
	public void IterateCupGame()
	{
		if (InGame)
		{
			m_currentCupMatchNumber++;
		}
	}

	/// <summary>
	/// Looks at the match after the current index, and the cup ends once that index would pass 2.
	/// For example, with index 1 it sets up Matches[2] on m_cupStadiums[2] and returns false, while
	/// with index 2 it gets 3 &gt; 2, fires the finish event and returns true. Matches therefore
	/// needs at least three entries.
	/// </summary>
	public bool CheckCupGame()
	{
		if ((m_currentCupMatchNumber + 1) > 2)
		{
			GameEventController.FireEvent(GameEventType.FinishSinglePlayerMode);

			// The completed flags are indexed by the captain's enum value and saved only when one
			// flips to true; this is skipped when the array is null.
			if (GameProfileController.Instance.Data.CaptainsCompleted != null &&
			    GameProfileController.Instance.Data.CaptainsCompleted[(int)PlayerTeam.Captain] == false)
			{
				GameProfileController.Instance.Data.CaptainsCompleted[(int)PlayerTeam.Captain] = true;
				GameProfileController.Instance.SaveProfile();
			}

			return true;
		}
		else
		{
			GameMapper.TeamName nextTeam = m_currentCupDefinition.Matches[m_currentCupMatchNumber + 1];
			SetOpponentTeam(nextTeam, GameMapper.Instance.GetRandomCountry(), GameMapper.Instance.GetTeamDefinition(nextTeam).CaptainA);
			m_currentStadium = m_cupStadiums[m_currentCupMatchNumber + 1];
		}

		return false;
	}

	/// <summary>
	/// Maps the left and right scores to player and opponent by side. A draw leaves PlayerWon
	/// false, because the test is strictly greater: for example, 2-2 gives false.
	/// </summary>
	public void SetEndMatchScores(int p_leftTeamScore, int p_rightTeamScore)
	{
		if (m_playerIsLeftTeam)
		{
			m_currentPlayerTeam.FinalScore = p_leftTeamScore;
			m_currentOpponentTeam.FinalScore = p_rightTeamScore;
		}
		else
		{
			m_currentPlayerTeam.FinalScore = p_rightTeamScore;
			m_currentOpponentTeam.FinalScore = p_leftTeamScore;
		}

		// Backup opponent info for game over screen
		m_lastOpponentTeam.Team = m_currentOpponentTeam.Team;
		m_lastOpponentTeam.Captain = m_currentOpponentTeam.Captain;
		m_lastOpponentTeam.Country = m_currentOpponentTeam.Country;
		m_lastOpponentTeam.FinalScore = m_currentOpponentTeam.FinalScore;

		m_playerWonMatch = m_currentPlayerTeam.FinalScore > m_currentOpponentTeam.FinalScore;
	}

	/// <summary>
	/// Single-player keeps the stadium chosen by the cup, while multiplayer picks a random one on
	/// every start.
	/// </summary>
	public void StartMatch()
	{
		m_currentPlayerTeam.FinalScore = 0;
		m_currentOpponentTeam.FinalScore = 0;

		if (!IsSinglePlayer)
		{
			m_currentStadium = CopaToonUtilities.RandomEnumValue<GameMapper.Stadium>();
		}

		// The loading scene's controller later calls LoadNextLevel, which reads this field, so it
		// must be set before the load.
		m_levelToLoadNext = GameplayLevelName;
		Application.LoadLevel(LoadingLevelName);
	}

	public void QuitToMenu()
	{
		m_levelToLoadNext = MenuLevelName;

		MasterAudio.StopAllOfSound("cheer");
		MasterAudio.StopBus("sfx");
		MasterAudio.TriggerPlaylistClip("bgm_track_menu");

		// Puts time back to normal speed in case play was slowed or paused.
		if (Time.timeScale != 1.0f)
			Time.timeScale = 1.0f;

		// In multiplayer, stops team updates and leaves the network match before going back to the
		// menu.
		if (!IsSinglePlayer)
		{
			NetworkTeamUpdate.Instance.Stop();
			NetworkManager.Instance.LeaveMatch();
		}

		Application.LoadLevel(LoadingLevelName);
	}

	public void EndMatch()
	{
		if (UIController.Instance != null)
			UIController.Instance.ShowScreen(UIController.UIScreen.EndGame);
	}

	public void LoadNextLevel()
	{
		StartCoroutine(LoadNextLevelRoutine());
	}

	/// <summary>
	/// InGame is updated only after the load completes, and it is true only when the target was the
	/// gameplay scene.
	/// </summary>
	IEnumerator LoadNextLevelRoutine()
	{
		AsyncOperation async = Application.LoadLevelAsync(m_levelToLoadNext);
		yield return async;

		Debug.Log("Loading complete");

		m_isInGameScene = m_levelToLoadNext.Equals(GameplayLevelName);
	}
	#endregion

	#region Settings
	public void ChangeLanguage(string p_language, int p_langIndex)
	{
		GameProfileController.Instance.Language = p_langIndex;
		Localization.language = p_language;
	}

	public void MuteSfx(bool p_mute)
	{
		if(p_mute)
		{
			MasterAudio.MixerMuted = true;
		}
		else
		{
			MasterAudio.MixerMuted = false;
		}
	}

	public void MuteMusic(bool p_mute)
	{
		MasterAudio.PlaylistsMuted = p_mute;
	}

	public void ToggleMuteSfx()
	{
		// The new value is stored as the previous setting too, so a later in-game unmute brings
		// back this choice.
		GameProfileController.Instance.Sound = !(GameProfileController.Instance.Sound);
		m_previousSfxSetting = GameProfileController.Instance.Sound;

		if(GameProfileController.Instance.Sound == true)
		{
			MasterAudio.MixerMuted = false;
		}
		else
		{
			MasterAudio.MixerMuted = true;
		}
	}

	public void ToggleMuteMusic()
	{
		GameProfileController.Instance.Music = !(GameProfileController.Instance.Music);
		m_previousMusicSetting = GameProfileController.Instance.Music;
		MasterAudio.PlaylistsMuted = !(GameProfileController.Instance.Music);
	}

	/// <summary>
	/// Counts as muted only when both sound and music are off. For example, with music on and sfx
	/// off it saves (true, false) and turns both off, and the next call restores music on and sfx
	/// off. If both saved settings were off, both are restored to on so that unmuting is never
	/// silent.
	/// </summary>
	public void ToggleInGameMute()
	{
		bool isMuted = !(GameProfileController.Instance.Data.Sound || GameProfileController.Instance.Data.Music);

		if (!m_previousMusicSetting && !m_previousSfxSetting) {
			m_previousMusicSetting = true;
			m_previousSfxSetting = true;
		}

		if (isMuted) {
			GameProfileController.Instance.Music = m_previousMusicSetting;
			GameProfileController.Instance.Sound = m_previousSfxSetting;
			MuteMusic(!m_previousMusicSetting);
			MuteSfx(!m_previousSfxSetting);
		} else {
			m_previousMusicSetting = GameProfileController.Instance.Music;
			m_previousSfxSetting = GameProfileController.Instance.Sound;
			GameProfileController.Instance.Sound = false;
			GameProfileController.Instance.Music = false;
			MuteMusic(true);
			MuteSfx(true);
		}
	}

	#endregion

	public void StartPlaylist()
	{
		// Guards against restarting the "music" playlist on repeated calls.
		if(m_playlistPlaying) return;

		m_playlistPlaying = true;
		MasterAudio.ChangePlaylistByName("music", true);
	}

	/// <summary>
	/// Replaces the clip of the first playlist's second song entry. It plays "bgm" in multiplayer
	/// or while the cup match index is at most 1, and the menu track otherwise. For example, index
	/// 2 gives the menu track.
	/// </summary>
	public void SetLevelSong(AudioClip p_clip)
	{
		MasterAudio.StopPlaylist();
		MasterAudio.Instance.musicPlaylists[0].MusicSettings[1].clip = p_clip;

		if ((m_isSinglePlayer && ((m_currentCupMatchNumber + 1) <= 2)) || !m_isSinglePlayer)
		{
			MasterAudio.TriggerPlaylistClip("bgm");
		}
		else
		{
			MasterAudio.TriggerPlaylistClip("bgm_track_menu");
		}
	}
}
