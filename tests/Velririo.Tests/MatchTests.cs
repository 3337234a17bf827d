/*
 * Plays whole matches and single mechanics through the MatchTest helpers, moving frame by frame or
 * until a named match state, then checks the score, the ball owner, FSM states and positions. The
 * player's side is the left team and scores into Game.RightGoal, which Game.GetScore(true) counts.
 * Players are placed and the ball is kicked by hand so that each case starts from a known layout.
 */
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class MatchTests : MatchTest
	{
		[Fact]
		public void AMatchIsPlayedFromKickOffToItsEndWithAFinalScore()
		{
			StartMatch("Playing", 20f);
			Runner.PlayToEnd();

			Assert.True(Runner.Finished);
			Assert.Equal(Game.GetScore(true), GameFlowController.Instance.PlayerTeam.FinalScore);
			Assert.Equal(Game.GetScore(false), GameFlowController.Instance.LastOpponentTeam.FinalScore);
			Assert.False(Ball.Instance.enabled);
		}

		[Fact]
		public void AGoalCountsForTheOtherSideAndTheConcedingTeamKicksOff()
		{
			StartMatch();
			// A goal in the right goal counts for the player's left team.
			Game.ScoreGoal(Game.RightGoal);

			Assert.Equal(1, Game.GetScore(true));
			Assert.Equal(0, Game.GetScore(false));
			Assert.Equal("Goal", State);
			Assert.Equal(1, Game.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("MyTeamScore").Value);
			// The right team conceded, so its captain kicks off.
			PlayUntil("KickOff");
			Assert.Same(Game.RightTeam.Captain, Ball.Instance.GetOwner());

			PlayUntil("Playing");
			Game.ScoreGoal(Game.LeftGoal);
			Assert.Equal(1, Game.GetScore(false));
			// The mirror case: a goal in the left goal scores for the right side and gives the
			// kick-off to the left team.
			Assert.Same(Game.LeftTeam, Game.GetKickoffTeam());
		}

		[Fact]
		public void TimeUpOnADrawStartsGoldenGoalAndTheNextGoalEndsTheMatch()
		{
			StartMatch("Playing", 2f);
			// With nobody scoring, the two-second match ends 0 to 0, which leads to golden goal
			// instead of an ending.
			StopAi();
			PlayUntil("GoldenGoal");
			Assert.True(Game.GoldenGoalActive);

			Game.ScoreGoal(Game.RightGoal);
			PlayUntil("End");
			Assert.True(GameFlowController.Instance.PlayerWon);
			Assert.True(CutsceneController.Instance.CompleteStadiumHull.activeSelf);
		}

		[Fact]
		public void TimeUpOnUnequalScoresEndsTheMatchWithoutGoldenGoal()
		{
			StartMatch("Playing", 2f);
			StopAi();
			Game.ScoreGoal(Game.LeftGoal);
			// Waiting through to the next kick-off lets the clock run out at 0 to 1, so the match
			// goes to Defeat with no golden goal.
			PlayUntil("Playing");
			PlayUntil("Defeat");

			Assert.False(Game.GoldenGoalActive);
			PlayUntil("End");
			Assert.False(GameFlowController.Instance.PlayerWon);
		}

		[Fact]
		public void AShotInFlightAtTheFinalWhistleDoesNotChangeTheFinalScore()
		{
			StartMatch("Playing", 2f);
			StopAi();
			Game.ScoreGoal(Game.LeftGoal);
			PlayUntil("Playing");
			foreach (TeamPlayer player in Game.RightTeam.Members)
			{
				Place(player, player.transform.position + new Vector3(0, 0, 12), Vector3.left);
			}
			// A lofted shot toward the right goal is still in flight at Defeat; where it lands
			// after the whistle must change neither the live score nor the final score.
			Ball.Instance.Kick(new Vector3(8, 14, 0), new Vector3(2, 0.25f, 0), TimeManager.CurrentTime, false, "kick");
			PlayUntil("Defeat");
			Assert.Equal(SimulatedBall.BallState.Moving, Ball.Instance.Simulation.State);

			PlayUntil("End");
			Assert.Equal(0, Game.GetScore(true));
			Assert.Equal(1, Game.GetScore(false));
			Assert.Equal(0, GameFlowController.Instance.PlayerTeam.FinalScore);
		}

		[Fact]
		public void AShotSlidingIntoACornerBouncesOffBothWallsAndStaysOnTheField()
		{
			StartMatch();
			// A ball sliding toward the +x, +z corner hits one wall and then the other: three
			// sections, the last with no collision, ending inside the 40 by 24 field.
			System.Collections.Generic.List<TrajectorySection> sections = Ball.Instance.Simulation.CreateCompleteTrajectory(new Vector3(20, 0, 30), new Vector3(15, 0.25f, 8));
			TrajectorySection last = sections[sections.Count - 1];
			Assert.Equal(3, sections.Count);
			Assert.False(last.HasCollision);
			Assert.InRange(last.FinalPosition.x, -20f, 20f);
			Assert.InRange(last.FinalPosition.z, -12f, 12f);
		}

		[Fact]
		public void TheFieldGridKeepsAdjacentCellsAndOffFieldPositionsInsideTheGrid()
		{
			// The field, x -20 to 20 and z -12 to 12, is split into 8 by 5 cells of 5 by 4.8. Cell
			// (7, 4) is the far corner, so its neighbours, including itself, are only columns 6 to
			// 7 and rows 3 to 4.
			FieldGrid grid = new FieldGrid(new Vector3(-20, 0, -12), new Vector3(20, 0, 12), new Vector2(8, 5));
			Assert.Equal(new[] { new Vector2(6, 3), new Vector2(6, 4), new Vector2(7, 3), new Vector2(7, 4) }, grid.GetAdjacentPositions(new Vector2(7, 4)));
			// A point at (25, 15) lies off the field and is clamped into the corner cell, whose
			// rectangle ends at the field edge.
			Rect corner = grid.WorldToRect(new Vector3(25, 0, 15));
			Assert.Equal(20f, corner.xMax);
			Assert.Equal(12f, corner.yMax);
		}

		[Fact]
		public void APassReachesTheTeammateInFront()
		{
			StartMatch();
			StopAi();
			TeamPlayer passer = Game.LeftTeam.Captain;
			TeamPlayer receiver = Game.LeftTeam.Minion1;
			Place(passer, new Vector3(-10, 0, 0), Vector3.right);
			Place(receiver, new Vector3(-4, 0, 0), Vector3.left);
			// The other two minions are moved 10 units aside, leaving the receiver as the only
			// teammate ahead of the passer.
			Place(Game.LeftTeam.Minion2, new Vector3(-10, 0, 10), Vector3.right);
			Place(Game.LeftTeam.Minion3, new Vector3(-10, 0, -10), Vector3.right);
			Frames(2);

			passer.HandleButton1(true, false);
			Frames(100);

			Assert.Same(receiver, Ball.Instance.GetOwner());
			Assert.Same(receiver, Game.SelectedPlayer);
		}

		[Fact]
		public void AChargedShotKnocksDownThePlayerItHits()
		{
			StartMatch();
			StopAi();
			TeamPlayer target = Game.RightTeam.Captain;
			Place(target, new Vector3(5, 0, 0), Vector3.left);
			Frames(2);

			// A charged kick along +x reaches the captain at x 5. He falls, nobody holds the ball,
			// and the ball ends at a smaller x than his.
			Ball.Instance.Kick(new Vector3(12, 0, 0), new Vector3(2, 0.25f, 0), TimeManager.CurrentTime, true, "charged_kick");
			Frames(40);

			Assert.Equal("Falling", target.GetComponent<PlayMakerFSM>().ActiveStateName);
			Assert.Null(Ball.Instance.GetOwner());
			Assert.True(Ball.Instance.transform.position.x < target.transform.position.x);
		}

		[Fact]
		public void TheComputerTeamTakesTheBallTowardTheOpposingGoal()
		{
			StartMatch();
			// Only the right team's AI runs. With its pass chance set to zero the owner must
			// dribble, and the left team is moved 30 units away so nobody tackles.
			Game.LeftTeam.GetComponent<AiController>().enabled = false;
			Game.MobileComputerTeamAiData[0].PassRandomChance = 0f;
			TeamPlayer owner = Game.RightTeam.Captain;
			Place(owner, new Vector3(10, 0, 0), Vector3.left);
			foreach (TeamPlayer player in Game.LeftTeam.Members)
			{
				Place(player, player.transform.position + new Vector3(0, 0, 30), Vector3.right);
			}
			Ball.Instance.SetOwner(owner);
			Game.UpdateTeamStates(Game.RightTeam);
			Frames(100);

			Assert.Same(owner, Ball.Instance.GetOwner());
			// Starting at x 10, the owner must carry the ball more than 4 units toward the left
			// goal.
			Assert.True(owner.transform.position.x < 6f, "owner at " + owner.transform.position);
		}

		[Fact]
		public void TheJoystickMovesTheSelectedPlayerAndItsButtonSwitchesToTheNearestTeammate()
		{
			StartMatch();
			StopAi();
			TeamPlayer captain = Game.LeftTeam.Captain;
			Assert.Same(captain, InputController.SelectedPlayer);
			float startZ = captain.transform.position.z;
			InputController.HandleJoystickMovement(new Vector3(0, 1, 0));
			Frames(25);
			InputController.HandleJoystickMovement(Vector3.zero);
			Assert.True(captain.transform.position.z > startZ + 2f);

			TeamPlayer nearest = Game.LeftTeam.Minion2;
			// The loose ball is dropped 2 units from Minion2, so Minion2 is nearest to it. Button
			// 1 without the ball then moves the selection to Minion2 in both Game and
			// InputController.
			Ball.Instance.Release(Vector3.zero, nearest.transform.position + new Vector3(2, 0.25f, 0), TimeManager.CurrentTime);
			Frames(2);
			InputController.Instance.MobileJoystick.SendMessage("OnButton1Press");

			Assert.Same(nearest, Game.SelectedPlayer);
			Assert.Same(nearest, InputController.SelectedPlayer);
		}

		[Fact]
		public void TheArrowKeysMoveTheSelectedPlayerAndTheButtonKeyKicks()
		{
			StartMatch();
			StopAi();
			TeamPlayer captain = Game.LeftTeam.Captain;
			Assert.Same(captain, Ball.Instance.GetOwner());
			float startZ = captain.transform.position.z;
			EngineHost.SetKey(KeyCode.UpArrow, true);
			Frames(25);
			EngineHost.SetKey(KeyCode.UpArrow, false);
			// The player stops within two frames of the key being released, and the next ten
			// frames must not move it at all.
			Frames(2);
			Vector3 stopped = captain.transform.position;
			Frames(10);
			Assert.True(stopped.z > startZ + 2f);
			Assert.Equal(stopped, captain.transform.position);

			// Holding Z for 10 frames and letting go kicks: the ball leaves the captain and
			// travels more than 2 units along +x.
			EngineHost.SetKey(KeyCode.Z, true);
			Frames(10);
			EngineHost.SetKey(KeyCode.Z, false);
			Frames(30);
			Assert.Null(Ball.Instance.GetOwner());
			Assert.True(Ball.Instance.transform.position.x > stopped.x + 2f, "ball at " + Ball.Instance.transform.position);
		}
	}
}
