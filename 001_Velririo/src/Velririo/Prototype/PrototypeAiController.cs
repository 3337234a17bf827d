using UnityEngine;

namespace Velririo.Prototype
{
	/// <summary>
	/// Scores the field grid each frame from this team's state and sends every player toward the
	/// nearest highest-scoring cell. MyTeam and OtherTeam are set by PrototypeTeam.Awake.
	/// </summary>
	public class PrototypeAiController : MonoBehaviour
	{

		public PrototypeTeam MyTeam;
		public PrototypeTeam OtherTeam;
		public bool RightSide;

		private PrototypeFieldGrid m_fieldGrid;
		private Vector3 m_ballPosition;

		private void Awake()
		{
			m_fieldGrid = new PrototypeFieldGrid();
		}

		private void Start()
		{
		}

		private void Update()
		{
			m_ballPosition = PrototypeGameController.Instance.Ball.GetComponent<PrototypeBallPositionController>().BallPosition;

			// Update field grid using last game state
			UpdateFieldGrid(MyTeam.TeamState);

			// Move team using minimized field grid
			MoveTeam();

			// Update field grid visualization
			UpdateVisualization();
		}

		private void UpdateVisualization()
		{
			// Update visualization
			for (int i = 0; i < PrototypeFieldGrid.GridLimits.x; i++)
			{
				for (int j = 0; j < PrototypeFieldGrid.GridLimits.y; j++)
				{
					Color color = Color.black;
					if (MyTeam.TeamState == PrototypeTeamState.ATTACKING)
					{
						// Score 100 gives 100 * 2.3 / 255 ≈ 0.90. The drawer subtracts this from
						// white, so attacking cells shade toward red and defending cells toward
						// blue.
						float intensity = m_fieldGrid[i, j] * 2.3f / 255.0f;
						color.b = intensity;
						color.g = intensity;
					}
					else
					{
						float intensity = m_fieldGrid[i, j] * 2.3f / 255.0f;
						color.r = intensity;
						color.g = intensity;
					}
					PrototypeFieldGridDrawer.Instance.ColorCell(i, j, color);
				}
			}
		}

		// "Paints" the general field grid given the current team state.
		private void UpdateFieldGrid(PrototypeTeamState p_teamState)
		{
			// Always reset grid writes since each frame has to be re-computed
			m_fieldGrid.Reset();

			switch (p_teamState)
			{
				case PrototypeTeamState.ATTACKING:
					Vector2 ballGridPos = PrototypeFieldGrid.WorldToGrid(m_ballPosition);

					// Writes run in order, so a cell in several sets keeps the last score. The
					// ball cell is itself in the adjacent set, so it ends at 60.
					m_fieldGrid[ballGridPos] = 40;

					// Midfielders should be the closest to the ball
					foreach (Vector2 pos in PrototypeFieldGrid.GetAdjacentPositions(ballGridPos))
					{
						m_fieldGrid[pos] = 60;
					}
					// Defender should be the furthest from the attacking areas
					foreach (Vector2 pos in PrototypeFieldGrid.GetSecondaryAttackerPositions(ballGridPos, RightSide))
					{
						m_fieldGrid[pos] = 80;
					}
					// Attackers should be on third closest to the ball
					foreach (Vector2 pos in PrototypeFieldGrid.GetAttackerPositions(ballGridPos, RightSide))
					{
						m_fieldGrid[pos] = 100;
					}
					break;

				case PrototypeTeamState.DEFENDING:
					// Ideally, paint all the opposing team player's grid position as highest
					foreach (PrototypeTeamPlayer opposingPlayer in OtherTeam.PlayerList)
					{
						// Two opponents in one cell still leave it at 100.
						m_fieldGrid[opposingPlayer.transform.position] = 100;
					}
					break;

				case PrototypeTeamState.NONE:
				case PrototypeTeamState.KICKOFF:
				default:
					break;
			}
		}

		private void MoveTeam()
		{
			foreach (PrototypeTeamPlayer player in MyTeam.PlayerList)
			{
				// If player has ball, skip
				if (player.HasBall)
				{
					// The ball carrier is pinned to the ball and does not claim a cell.
					player.transform.position = m_ballPosition;
					continue;
				}

				Vector2 myPos = PrototypeFieldGrid.WorldToGrid(player.transform.position);
				// PlayerList order decides who claims the peaks first.
				Vector2 bestFieldGridPos = m_fieldGrid.FindClosestMaximum(myPos);

				// Lowering the claimed cell and the current cell before the next player spreads
				// the team out. Scores can go negative.
				m_fieldGrid[bestFieldGridPos] -= 30;
				m_fieldGrid[myPos] -= 20;

				player.MoveTo(PrototypeFieldGrid.GridToWorld(bestFieldGridPos));
			}
		}
	}
}
