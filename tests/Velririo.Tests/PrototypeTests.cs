/*
 * Tests for the prototype scene, each run against a freshly loaded scene. They check that arrow
 * keys move the ball with the camera above it, and that defenders target opponents' grid cells.
 * They also check that the ball carrier sticks to the ball while its team switches to attacking,
 * and that the static field grid converts between world positions and cells.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Velririo.Prototype;
using Xunit;

namespace Velririo.Tests
{
	public class PrototypeTests : EngineTest
	{
		/// <summary>
		/// xUnit builds a new instance per test, so every test starts from a newly loaded prototype
		/// scene.
		/// </summary>
		public PrototypeTests()
		{
			Scenes.Install();
			EngineHost.LoadScene(PrototypeScene.Name);
		}

		/// <summary>
		/// Index 0 is the team the tests control or inspect; index 1 is treated as the opponent.
		/// </summary>
		private static PrototypeTeam Team(int p_index)
		{
			return PrototypeGameController.Instance.Teams[p_index];
		}

		[Fact]
		public void ArrowKeyMovesTheBallAndTheCameraFollowsAbove()
		{
			// One frame runs first so the start position is sampled after the scene has settled.
			Frames(1);
			Vector3 start = PrototypeGameController.Instance.Ball.transform.position;
			EngineHost.SetKey(KeyCode.RightArrow, true);
			Frames(10);

			Vector3 ball = PrototypeGameController.Instance.Ball.transform.position;
			// The product is 2, so ten frames of holding the right arrow shift the ball 2 units
			// along x and leave z unchanged.
			Assert.Equal(start.x + 10f * 0.02f * 10f, ball.x, 3);
			Assert.Equal(start.z, ball.z, 3);
			// The camera must sit exactly over the ball at height 5.
			Assert.Equal(new Vector3(ball.x, 5f, ball.z), Camera.main.transform.position);
		}

		[Fact]
		public void DefendingPlayersHeadForTheCellsOfTheOpponents()
		{
			// Disabling the opponent AI and each opponent player freezes their positions, so their
			// cells stay valid targets.
			Team(1).GetComponent<PrototypeAiController>().enabled = false;
			HashSet<Vector2> opponentCells = new HashSet<Vector2>();
			foreach (PrototypeTeamPlayer opponent in Team(1).PlayerList)
			{
				opponent.enabled = false;
				opponentCells.Add(PrototypeFieldGrid.WorldToGrid(opponent.transform.position));
			}
			Frames(2);
			Assert.Equal(PrototypeTeamState.DEFENDING, Team(0).TeamState);
			foreach (PrototypeTeamPlayer player in Team(0).PlayerList)
			{
				Assert.Contains(PrototypeFieldGrid.WorldToGrid(player.MovePosition), opponentCells);
				// Mapping a target to its cell and back must return the same point, so targets sit
				// on cell positions.
				Assert.Equal(PrototypeFieldGrid.GridToWorld(PrototypeFieldGrid.WorldToGrid(player.MovePosition)), player.MovePosition);
			}

			PrototypeTeamPlayer first = Team(0).PlayerList[0];
			float before = Vector3.Distance(first.transform.position, first.MovePosition);
			Frames(10);
			Assert.True(Vector3.Distance(first.transform.position, first.MovePosition) < before);
		}

		[Fact]
		public void TheBallCarrierStaysOnTheBallAndItsTeamAttacks()
		{
			PrototypeTeamPlayer carrier = Team(0).PlayerList[0];
			// Giving a player the ball should flip its team to ATTACKING within two frames.
			carrier.ReceiveBall();
			Frames(2);

			Assert.Equal(PrototypeTeamState.ATTACKING, Team(0).TeamState);
			Assert.Equal(PrototypeGameController.Instance.Ball.transform.position, carrier.transform.position);
			Vector2 ballCell = PrototypeFieldGrid.WorldToGrid(carrier.transform.position);
			// The second player's target must be one of the attacker cells computed for the ball's
			// cell.
			HashSet<Vector2> attackerCells = new HashSet<Vector2>(PrototypeFieldGrid.GetAttackerPositions(ballCell, false));
			Assert.Contains(PrototypeFieldGrid.WorldToGrid(Team(0).PlayerList[1].MovePosition), attackerCells);
		}

		[Fact]
		public void TheGridMapsFromItsLowerLimitAndFindsANegativeMaximumAndTheDrawerAndControllerAreMadeWhenMissing()
		{
			PrototypeFieldGrid grid = new PrototypeFieldGrid();
			for (int i = 0; i < PrototypeFieldGrid.GridLimits.x; i++)
			{
				for (int j = 0; j < PrototypeFieldGrid.GridLimits.y; j++)
				{
					// Every cell is negative, from -10 at (0, 0) downward, so the search cannot
					// rely on a zero or positive peak.
					grid[i, j] = -10 - i - j;
				}
			}
			Assert.Equal(new Vector2(0, 0), grid.FindClosestMaximum(new Vector2(5, 2)));

			// The world limits are static, so the finally block restores the scene's limits for
			// later tests.
			PrototypeFieldGrid.SetWorldLimits(new Vector3(100, 0, -30), new Vector3(160, 0, 0));
			try
			{
				Assert.Equal(new Vector2(3, 1), PrototypeFieldGrid.WorldToGrid(new Vector3(135, 0, -15)));
				Assert.Equal(new Vector3(135, 0, -15), PrototypeFieldGrid.GridToWorld(new Vector2(3, 1)));
			}
			finally
			{
				PrototypeFieldGrid.SetWorldLimits(Vector3.zero, new Vector3(60, 0, 30));
			}

			// After the reset, using the drawer and controller instances is expected to create
			// them, with no teams yet.
			EngineHost.Reset();
			PrototypeFieldGridDrawer.Instance.ColorCell(5, 2, new Color(0, 0.9f, 0.9f, 0));
			Assert.Empty(PrototypeGameController.Instance.Teams);
		}
	}
}
