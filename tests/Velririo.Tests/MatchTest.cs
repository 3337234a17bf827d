// Test helpers for the match: the persistent controllers and a cup match loaded through "loading" into
// "gameplay", played by the host's runner up to the state a test needs.
using Host;
using UnityEngine;

namespace Velririo.Tests
{
	public abstract class MatchTest : EngineTest
	{
		protected MatchRunner Runner = new MatchRunner(delegate(string p_line) { });

		protected GameController Game
		{
			get { return GameController.Instance; }
		}

		protected string State
		{
			get { return Game == null ? string.Empty : Game.GetComponent<PlayMakerFSM>().ActiveStateName; }
		}

		/// <summary>The persistent controllers, the local profile loaded, and the controllers that read it.</summary>
		protected static void Persistent()
		{
			Scenes.Install();
			MatchScenes.BuildPersistent();
			GameProfileController.Instance.LoadProfileLocal();
			MatchScenes.BuildProfileReaders();
		}

		/// <summary>Starts the first cup match of the team and plays until the game controller is in p_state.</summary>
		protected void StartMatch(string p_state = "Playing", float p_duration = 90f)
		{
			Persistent();
			GameFlowController.Instance.SetPlayerTeam(GameMapper.TeamName.Ben10, GameMapper.CountryName.Brazil, GameMapper.CharacterName.Ben);
			GameFlowController.Instance.SetupCup();
			GameFlowController.Instance.StartMatch();
			while (GameController.Instance == null || Application.loadedLevelName != "gameplay")
			{
				Runner.Frame();
			}
			Game.GameDuration = p_duration;
			PlayUntil(p_state);
		}

		protected void PlayUntil(string p_state, int p_maxFrames = 5000)
		{
			for (int i = 0; i < p_maxFrames && State != p_state; i++)
			{
				Runner.Frame();
			}
			Xunit.Assert.Equal(p_state, State);
		}

		/// <summary>Stops both teams' AI, so a test alone moves the players.</summary>
		protected void StopAi()
		{
			Game.LeftTeam.GetComponent<AiController>().enabled = false;
			Game.RightTeam.GetComponent<AiController>().enabled = false;
		}

		protected static void Place(TeamPlayer p_player, Vector3 p_position, Vector3 p_facing)
		{
			p_player.transform.position = p_position;
			p_player.transform.rotation = Quaternion.LookRotation(p_facing);
			p_player.ResetMoveVector();
		}
	}
}
