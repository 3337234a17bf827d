// The host's part in the menus: it plays frames, and on each screen, once it has come in, it presses
// the button a player would press for a single-player cup of the chosen team (the click message to the
// button); it prints each screen shown and each result. During a match the MatchRunner plays.
using System;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Each call to Frame advances the match runner and prints what changed: scene, sounds, music,
	/// achievements and screen. It also accepts the terms when they are shown, and every tenth
	/// frame on a stable screen it presses one button. m_step counts the presses made on the
	/// current screen.
	/// </summary>
	public sealed class MenuRunner
	{
		private readonly Action<string> m_print;
		private readonly MatchRunner m_match;
		private readonly GameMapper.TeamName m_team;
		private readonly GameMapper.CharacterName m_captain;
		private readonly GameMapper.CountryName m_country;
		private string m_scene;
		private CopatoonScreen m_screen;
		private int m_frames;
		private int m_step;
		private bool m_cupOver;
		private bool m_ranked;
		/// <summary>
		/// Stays -1 until the login scene is first seen; Profile returns at once while it is
		/// negative, so nothing is reported before the profile is loaded.
		/// </summary>
		private int m_achievements = -1;
		/// <summary>
		/// Sound groups heard on the last check, so each start is printed once until that group
		/// falls silent.
		/// </summary>
		private readonly System.Collections.Generic.HashSet<string> m_playing = new System.Collections.Generic.HashSet<string>();
		private string m_song;
		private bool m_saved;

		public MenuRunner(Action<string> p_print, GameMapper.TeamName p_team, GameMapper.CharacterName p_captain, GameMapper.CountryName p_country)
		{
			m_print = p_print;
			m_match = new MatchRunner(p_print) { Steer = true };
			m_team = p_team;
			m_captain = p_captain;
			m_country = p_country;
		}

		/// <summary>Online: the multiplayer button, the age gate, matchmaking, and real-time frames.</summary>
		public bool Online;

		public MatchRunner Match
		{
			get { return m_match; }
		}

		/// <summary>The cup is over and the title screen is back.</summary>
		public bool Done { get; private set; }

		public void PlayToEnd(int p_maxFrames = 200000)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < p_maxFrames && !Done; i++)
			{
				Frame();
				// ahead is how far wall-clock time lags the frames played at Program.FrameTime
				// seconds each. With a frame time of 0.02, frame 100 is due at 2000 ms, so after
				// 1500 ms it sleeps 500 ms; offline it never sleeps.
				int ahead = (int)(i * Program.FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (Online && ahead > 0)
				{
					System.Threading.Thread.Sleep(ahead);
				}
			}
		}

		public void Frame()
		{
			m_match.Frame();
			// Each scene change is printed once; m_scene starts null, so the first frame prints
			// the starting scene too.
			if (Application.loadedLevelName != m_scene)
			{
				m_scene = Application.loadedLevelName;
				m_print("scene: " + m_scene);
				if (m_scene == MenuScenes.Login)
				{
					m_print("profile loaded: " + Statistics());
					m_achievements = GameProfileController.Instance.Data.Achievements;
				}
			}
			Profile();
			Sounds();
			// Looked up by name every frame, so the prompt is accepted on the first frame it
			// exists.
			GameObject accept = GameObject.Find("AcceptButton");
			if (accept != null)
			{
				m_print("terms: " + GameObject.Find("AgreementLabel").GetComponent<UILabel>().text + " - accepted");
				accept.SendMessage("OnClick");
			}
			CopatoonScreen screen = StableScreen();
			// A change of screen resets both counters, so a screen gets its first press on the
			// tenth frame it is seen, and any further presses come ten frames apart.
			if (screen != m_screen)
			{
				m_screen = screen;
				m_frames = 0;
				m_step = 0;
				if (screen != null)
				{
					m_print("screen: " + screen.name);
				}
			}
			if (screen != null && ++m_frames % 10 == 0)
			{
				Act(screen);
				m_step++;
			}
		}

		/// <summary>Prints each sound group (effects, voice-overs) as it starts to play, and the music.</summary>
		private void Sounds()
		{
			MasterAudio master = MasterAudio.Instance;
			if (master == null)
			{
				return;
			}
			foreach (MasterAudioGroup group in master.GetComponentsInChildren<MasterAudioGroup>())
			{
				bool playing = false;
				foreach (SoundGroupVariation variation in group.groupVariations)
				{
					playing |= variation.audio.isPlaying;
				}
				// HashSet.Add returns false for a group already recorded, so a sound that keeps
				// playing is not printed again.
				if (playing && m_playing.Add(group.name))
				{
					m_print("sound: " + group.name);
				}
				else if (!playing)
				{
					m_playing.Remove(group.name);
				}
			}
			if (master.CurrentSongName != m_song)
			{
				m_song = master.CurrentSongName;
				m_print("music: " + (m_song ?? "stopped"));
			}
		}

		/// <summary>Prints the achievements as they unlock, and the profile saved at a match's end.</summary>
		private void Profile()
		{
			if (m_achievements < 0)
			{
				return;
			}
			GameProfile profile = GameProfileController.Instance.Data;
			foreach (Achievement achievement in Enum.GetValues(typeof(Achievement)))
			{
				// A flag present now but not in the last snapshot is newly unlocked; the test
				// treats Achievement values as bits of the profile's integer.
				if ((profile.Achievements & (int)achievement) != 0 && (m_achievements & (int)achievement) == 0)
				{
					m_print("achievement unlocked: " + achievement);
				}
			}
			m_achievements = profile.Achievements;
			if (m_match.Finished && !m_saved)
			{
				m_print("profile saved: " + Statistics());
			}
			// m_saved follows Finished, so the saved profile is printed only on the frame Finished
			// turns true.
			m_saved = m_match.Finished;
		}

		private static string Statistics()
		{
			GameProfile profile = GameProfileController.Instance.Data;
			return "rank points " + profile.RankPoints + ", goals " + profile.RankGoals + ", tackles " + profile.RankTackles + ", achievements " + (Achievement)profile.Achievements;
		}

		/// <summary>The screen that is shown alone and done coming in, or null.</summary>
		private static CopatoonScreen StableScreen()
		{
			CopatoonScreen shown = null;
			foreach (CopatoonScreen screen in UnityEngine.Object.FindObjectsOfType(typeof(CopatoonScreen)))
			{
				if (screen.IsVisible)
				{
					// A second visible screen, or a visible one whose Animation is still playing,
					// gives null, so no press lands during a transition.
					if (shown != null || screen.GetComponent<Animation>().isPlaying)
					{
						return null;
					}
					shown = screen;
				}
			}
			return shown;
		}

		private void Act(CopatoonScreen p_screen)
		{
			GameFlowController flow = GameFlowController.Instance;
			// This check must come before the plain menu branch. After an online cup the title
			// screen first opens the ranking, and only on a later visit does the menu branch set
			// Done.
			if (p_screen is MenuScreenController && m_cupOver && Online && !m_ranked)
			{
				m_ranked = true;
				Click(p_screen, "Ranking");
			}
			else if (p_screen is RankingScreenController)
			{
				System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
				foreach (RankItemController item in p_screen.GetComponentsInChildren<RankItemController>())
				{
					items.Add(item.Country.text + " " + item.Score.text);
				}
				if (items.Count > 0)
				{
					m_print("ranking: " + string.Join(", ", items));
					Click(p_screen, "Back");
				}
			}
			else if (p_screen is MenuScreenController)
			{
				Done = m_cupOver;
				if (!Done)
				{
					Click(p_screen, Online ? "Multiplayer" : "SinglePlayer");
				}
			}
			else if (p_screen is MultiplayerAgeScreenController)
			{
				MultiplayerAgeScreenController age = (MultiplayerAgeScreenController)p_screen;
				// Presses Increase every ten frames until the label reads exactly 18, then
				// Confirm.
				Click(p_screen, age.AgeLabel.text == "18" ? "Confirm" : "Increase");
			}
			else if (p_screen is CountrySelectionScreenController)
			{
				foreach (CountryButton button in p_screen.GetComponentsInChildren<CountryButton>())
				{
					if (button.Country == m_country)
					{
						button.SendMessage("OnClick");
					}
				}
			}
			else if (p_screen is TeamSelectionScreenController)
			{
				TeamStep(p_screen);
			}
			else if (p_screen is CupMatchScreenController && m_step == 0)
			{
				// The match number is CurrentCupMatch plus 1 in the lobby and plus 2 while InGame:
				// with CurrentCupMatch 0 it prints 1 from the lobby and 2 from the gameplay scene.
				m_print("cup match " + (flow.CurrentCupMatch + (flow.InGame ? 2 : 1)) + ": " + flow.PlayerTeam.Team + " - " + flow.OpponentTeam.Team + " at " + flow.Stadium);
				Click(p_screen, "Play");
			}
			else if (p_screen is EndGameScreenController && m_step == 0)
			{
				m_print("result: " + (flow.PlayerWon ? "won " : "lost ") + flow.PlayerTeam.FinalScore + " - " + flow.LastOpponentTeam.FinalScore + " against " + flow.LastOpponentTeam.Team);
				Click(p_screen, "Continue");
			}
			else if (p_screen is VictoryScreenController && m_step == 0)
			{
				// Offline a victory leads on to the cup's next match, so only online does it end
				// the cup.
				m_cupOver = Online;
				Click(p_screen, Online ? "Multiplayer/MainMenu" : "SinglePlayer/Next");
			}
			else if (p_screen is PopUpScreenController && m_step == 0)
			{
				m_print("message: " + ((PopUpScreenController)p_screen).MessageLabel.text);
				m_cupOver = true;
				Click(p_screen, "Confirm");
			}
			else if ((p_screen is DefeatScreenController || p_screen is CupVictoryScreenController) && m_step == 0)
			{
				if (!Online)
				{
					m_print(p_screen is DefeatScreenController ? "the cup is lost" : "the cup is won");
				}
				m_cupOver = true;
				Click(p_screen, "MainMenu");
			}
		}

		private void TeamStep(CopatoonScreen p_screen)
		{
			// Three presses ten frames apart: the team, the captain, then Continue; later steps do
			// nothing.
			if (m_step == 0)
			{
				foreach (TeamButton button in p_screen.GetComponentsInChildren<TeamButton>())
				{
					if (button.Team == m_team)
					{
						button.SendMessage("OnClick");
					}
				}
			}
			else if (m_step == 1)
			{
				foreach (CaptainButton button in p_screen.GetComponentsInChildren<CaptainButton>())
				{
					if (button.Captain == m_captain)
					{
						button.SendMessage("OnClick");
					}
				}
			}
			else if (m_step == 2)
			{
				Click(p_screen, "Continue");
			}
		}

		private static void Click(Component p_screen, string p_button)
		{
			// Transform.Find takes a direct child's name or a path such as SinglePlayer/Next; a
			// button it cannot find makes this line throw.
			p_screen.transform.Find(p_button).gameObject.SendMessage("OnClick");
		}
	}
}
