// The host's part during a match: it plays frames, gives the key the human's kick-off waits for, steers
// the human's selected player with the arrow keys (switching with the pass key), taps the tutorial away
// as a player would, and prints what the game does (kick-offs, goals with their scorer and the score,
// golden goal, the final score).
using System;
using UnityEngine;

namespace Host
{
	public sealed class MatchRunner
	{
		private readonly Action<string> m_print;
		private GameController m_game;
		private string m_state;
		private int m_left;
		private int m_right;
		private bool m_goldenGoal;
		private bool m_keyHeld;
		private bool m_switchHeld;
		private int m_frame;

		/// <summary>The pass key as the configuration names it, read as InputController parsed it.</summary>
		private static readonly System.Reflection.FieldInfo s_passKey = typeof(InputController).GetField("Button1KeyCode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		/// <summary>When set, the player works the on-screen buttons blindly, in a fixed rhythm: a tap on
		/// the pass button (a pass, or a switch to the player nearest the ball), then the kick button held
		/// for most of a second (a charged kick, or a tackle).</summary>
		public bool Buttons;

		/// <summary>When set, the player steers the selected player with the arrow keys while the ball is in
		/// play: toward the ball, and with the ball toward the opposing goal. Without Buttons it steers right
		/// onto the ball and, without the ball, taps the pass key (a switch) when a teammate is nearer the
		/// ball; with Buttons the pass button's taps do the switching.</summary>
		public bool Steer;

		public MatchRunner(Action<string> p_print)
		{
			m_print = p_print;
		}

		/// <summary>The match ended: the game controller's FSM reached its last state.</summary>
		public bool Finished
		{
			get { return m_state == "End"; }
		}

		/// <summary>Plays frames until the match in progress (or about to load) has ended.</summary>
		public void PlayToEnd(int p_maxFrames = 100000)
		{
			for (int i = 0; i < p_maxFrames && !Finished; i++)
			{
				Frame();
			}
		}

		public void Frame()
		{
			EngineHost.Step(Program.FrameTime);
			GameController game = GameController.Instance;
			if (game == null)
			{
				return;
			}
			Observe(game);
			Play(game);
		}

		private void Play(GameController p_game)
		{
			if (m_keyHeld)
			{
				EngineHost.SetKey(KeyCode.Space, false);
				m_keyHeld = false;
			}
			else if (m_state == "KickOff" && p_game.GetKickoffTeam() == p_game.PlayerTeam && Ball.Instance.GetOwner() != null)
			{
				EngineHost.SetKey(KeyCode.Space, true);
				m_keyHeld = true;
			}
			if (Steer)
			{
				SteerSelected(p_game);
			}
			if (Buttons)
			{
				PressButtons();
			}
			if (p_game.MobileInGameInstructions.gameObject.activeSelf)
			{
				p_game.MobileInGameInstructions.SendMessage("OnClick");
			}
		}

		private void SteerSelected(GameController p_game)
		{
			TeamPlayer player = p_game.SelectedPlayer;
			Vector3 way = Vector3.zero;
			bool switchPlayer = false;
			if (player != null && (m_state == "Playing" || m_state == "GoldenGoal"))
			{
				Goal goal = p_game.PlayerTeam.IsLeftTeam ? p_game.RightGoal : p_game.LeftGoal;
				Vector3 ball = Ball.Instance.transform.position;
				bool owner = Ball.Instance.GetOwner() == player;
				way = (owner ? goal.transform.position : ball) - player.transform.position;
				if (!Buttons && !m_switchHeld && !owner)
				{
					TeamPlayer nearest = p_game.PlayerTeam.GetNearestTeamPlayerFromBall(player);
					switchPlayer = nearest != null
						&& Vector3.Distance(nearest.transform.position, ball) < Vector3.Distance(player.transform.position, ball);
				}
			}
			float deadZone = Buttons ? 1f : 0.3f;
			EngineHost.SetKey(KeyCode.LeftArrow, way.x < -deadZone);
			EngineHost.SetKey(KeyCode.RightArrow, way.x > deadZone);
			EngineHost.SetKey(KeyCode.UpArrow, way.z > deadZone);
			EngineHost.SetKey(KeyCode.DownArrow, way.z < -deadZone);
			EngineHost.SetKey((KeyCode)s_passKey.GetValue(InputController.Instance), switchPlayer);
			m_switchHeld = switchPlayer;
		}

		private void PressButtons()
		{
			GameObject joystick = InputController.Instance.MobileJoystick.gameObject;
			switch (++m_frame % 60)
			{
				case 0:
					joystick.SendMessage("OnButton1Press", SendMessageOptions.DontRequireReceiver);
					break;
				case 1:
					joystick.SendMessage("OnButton1Release", SendMessageOptions.DontRequireReceiver);
					break;
				case 10:
					joystick.SendMessage("OnButton0Press", SendMessageOptions.DontRequireReceiver);
					break;
				case 55:
					joystick.SendMessage("OnButton0Release", SendMessageOptions.DontRequireReceiver);
					break;
			}
		}

		private void Observe(GameController p_game)
		{
			if (!ReferenceEquals(p_game, m_game))
			{
				m_game = p_game;
				m_state = null;
				m_left = 0;
				m_right = 0;
				m_goldenGoal = false;
			}
			string state = p_game.GetComponent<PlayMakerFSM>().ActiveStateName;
			if (state == m_state)
			{
				return;
			}
			m_state = state;
			int left = p_game.GetScore(true);
			int right = p_game.GetScore(false);
			if (left != m_left || right != m_right)
			{
				m_left = left;
				m_right = right;
				TeamPlayer scorer = Ball.Instance.LastBallPosession;
				m_print("goal: " + scorer.Character + " of " + scorer.CurrentTeam.GetName() + ", " + Score(p_game));
			}
			if (p_game.GoldenGoalActive && !m_goldenGoal)
			{
				m_goldenGoal = true;
				m_print("time up on a draw: golden goal");
			}
			if (state == "KickOff")
			{
				m_print("kick-off: " + p_game.GetKickoffTeam().GetName());
			}
			else if (state == "End")
			{
				m_print("final score: " + Score(p_game));
			}
		}

		private static string Score(GameController p_game)
		{
			return p_game.LeftTeam.GetName() + " " + p_game.GetScore(true) + " - " + p_game.GetScore(false) + " " + p_game.RightTeam.GetName();
		}
	}
}
