/*
 * Score grid of 6 × 3 cells laid over a 60 × 30 world rectangle on the XZ plane. Callers reset it,
 * write scores by grid index, grid vector or world position, then ask for the nearest
 * highest-scoring cell. Every indexer clamps out-of-range cells to the nearest edge. Static
 * helpers convert between world and grid coordinates and list neighbouring cells for painting.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Velririo.Prototype
{
	public class PrototypeFieldGrid
	{

		/// <summary>
		/// Index 0 is the lower corner and index 1 the upper corner; only x and z are used, and
		/// being static they apply to every grid.
		/// </summary>
		public static Vector3[] WorldLimits = new Vector3[]
		{
			new Vector3(0.0f, 0.0f, 0.0f),
			new Vector3(60.0f, 0.0f, 30.0f)
		};

		/// <summary>
		/// x counts columns along world x and y counts rows along world z.
		/// </summary>
		public static Vector2 GridLimits = new Vector2(6, 3);

		public PrototypeFieldGrid()
		{
			// The array size is fixed here from the GridLimits of that moment.
			InitializeGrid((int)GridLimits.x, (int)GridLimits.y);
		}

		private int[,] m_grid;

		public int this [int i, int j]
		{
			get
			{
				// Clamp i,j to grid limits
				i = Mathf.Clamp(i, 0, (int)GridLimits.x-1);
				// Clamping sends an out-of-range access to the nearest edge cell instead of
				// throwing: [-1, 5] reads cell [0, 2].
				j = Mathf.Clamp(j, 0, (int)GridLimits.y-1);

				return m_grid[i, j];
			}
			set
			{
				// Clamp i,j to grid limits
				i = Mathf.Clamp(i, 0, (int)GridLimits.x-1);
				j = Mathf.Clamp(j, 0, (int)GridLimits.y-1);

				m_grid[i, j] = value;
			}
		}

		/// <summary>
		/// Components are truncated toward zero, so (2.9, 1.2) addresses cell [2, 1].
		/// </summary>
		public int this [Vector2 p_gridPosition]
		{
			get { return this[(int)p_gridPosition.x, (int)p_gridPosition.y]; }
			set { this[(int)p_gridPosition.x, (int)p_gridPosition.y] = value; }
		}

		/// <summary>
		/// World positions go through WorldToGrid, so any point outside the field maps to an edge
		/// cell.
		/// </summary>
		public int this [Vector3 p_worldPosition]
		{
			get { return this[WorldToGrid(p_worldPosition)]; }
			set { this[WorldToGrid(p_worldPosition)] = value; }
		}

		private void InitializeGrid(int p_rows, int p_columns)
		{
			m_grid = new int[p_rows, p_columns];
		}

		/// <summary>
		/// Finds the largest score, gathers every cell holding it, and returns the one nearest
		/// p_fromPosition by straight-line distance.
		/// </summary>
		public Vector2 FindClosestMaximum(Vector2 p_fromPosition)
		{
			// Find max value
			int max = int.MinValue;
			// max starts below every score, so when every cell is negative, the search targets the
			// highest of them.
			foreach (int val in m_grid)
			{
				if (val > max)
				{
					max = val;
				}
			}

			// If all values are 0, return the same position (we're at the maximum)
			if (max == 0 && this[p_fromPosition] == 0)
			{
				// When the top score is 0 and the caller's own cell is 0 it already sits on a
				// maximum, so it stays put.
				return p_fromPosition;
			}

			// Find all grid positions with max value
			List<Vector2> gridPositions = new List<Vector2>();
			for (int i = 0; i < GridLimits.x; i++)
			{
				for (int j = 0; j < GridLimits.y; j++)
				{
					if (this[i,j] == max)
					{
						// Cells are gathered column by column, x outer and y inner, which sets the
						// tie order below.
						gridPositions.Add(new Vector2(i,j));
					}
				}
			}
			
			// From all grid positions, only keep the closest
			Vector2 closestPosition = gridPositions[0];
			float closestDistance = Vector2.Distance(p_fromPosition, closestPosition);
			
			foreach (Vector2 position in gridPositions)
			{
				// Same position, ignore
				if (closestPosition == position)
				{
					continue;
				}

				float distance = Vector2.Distance(p_fromPosition, position);
				// Strict less-than keeps the earlier cell on equal distances.
				if (distance < closestDistance)
				{
					closestPosition = position;
					closestDistance = distance;
				}
			}
			
			return closestPosition;
		}
		
		public Vector2 FindClosestMinimum(Vector2 p_fromPosition)
		{
			// Find min value
			int min = 0;
			foreach (int val in m_grid)
			{
				if (val < min)
				{
					min = val;
				}
			}
			
			return Vector2.zero;
		}

		public void Reset()
		{
			for (int i = 0; i < GridLimits.x; i++)
			{
				for (int j = 0; j < GridLimits.y; j++)
				{
					// Reset sets every score to 0.
					m_grid[i, j] = 0;
				}
			}
		}

		#region Util

		public static void SetWorldLimits(Vector3 p_bottomLeft, Vector3 p_topRight)
		{
			WorldLimits[0] = p_bottomLeft;
			WorldLimits[1] = p_topRight;
		}		

		public static Vector2 WorldToGrid(Vector3 p_worldPosition)
		{
			// Clamping one unit below the upper limit keeps the index under GridLimits: x = 60
			// becomes 59, giving column 5, not 6.
			float worldPosX = Mathf.Clamp(p_worldPosition.x, WorldLimits[0].x, WorldLimits[1].x - 1);
			float worldPosZ = Mathf.Clamp(p_worldPosition.z, WorldLimits[0].z, WorldLimits[1].z - 1);

			// Index is the offset from the lower limit over cell width: x = 25 with 10-wide cells
			// from 0 gives 2.
			int gridPosX = (int)((worldPosX - WorldLimits[0].x) / ((WorldLimits[1].x - WorldLimits[0].x) / GridLimits.x));
			// Rows come from z: z = 15 with 10-deep cells gives row 1.
			int gridPosY = (int)((worldPosZ - WorldLimits[0].z) / ((WorldLimits[1].z - WorldLimits[0].z) / GridLimits.y));

			return new Vector2(gridPosX, gridPosY);
		}

		public static Vector3 GridToWorld(Vector2 p_gridPosition)
		{
			// Out-of-range cells are clamped first, so (9, -1) converts as (5, 0), giving (55, 0,
			// 5).
			int gridPosX = (int)Mathf.Clamp(p_gridPosition.x, 0, GridLimits.x - 1);
			int gridPosY = (int)Mathf.Clamp(p_gridPosition.y, 0, GridLimits.y - 1);

			float cellWidth = ((WorldLimits[1].x - WorldLimits[0].x) / GridLimits.x);
			float cellHeight = ((WorldLimits[1].z - WorldLimits[0].z) / GridLimits.y);

			// This is the cell centre rounded down, from the lower limit: cell (2,1) gives (25, 0, 15).
			float worldPosX = WorldLimits[0].x + Mathf.Floor(gridPosX * cellWidth + cellWidth/2);
			// Returned positions always lie on y = 0.
			float worldPosY = 0;
			float worldPosZ = WorldLimits[0].z + Mathf.Floor(gridPosY * cellHeight + cellHeight/2);

			return new Vector3(worldPosX, worldPosY, worldPosZ);
		}

		/// <summary>
		/// Returns the 3 × 3 block around the cell, including the cell itself, cut at the grid's
		/// edges.
		/// </summary>
		public static Vector2[] GetAdjacentPositions(Vector2 p_position)
		{
			int posX = (int)p_position.x;
			int posY = (int)p_position.y;

			// Ranges are cut at the edges: from cell (0, 2) they span x 0..1 and y 1..2, four
			// cells.
			int adjStartX = (posX - 1) >= 0 ? posX - 1 : posX;
			int adjStartY = (posY - 1) >= 0 ? posY - 1 : posY;

			int adjEndX = (posX + 1) >= GridLimits.x ? posX : posX + 1;
			int adjEndY = (posY + 1) >= GridLimits.y ? posY : posY + 1;

			List<Vector2> ret = new List<Vector2>();
			for (int i = adjStartX; i <= adjEndX; i++)
			{
				for (int j = adjStartY; j <= adjEndY; j++)
				{
					ret.Add(new Vector2(i, j));
				}
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Returns up to three cells: those directly above and below in y, plus one neighbour along
		/// x, toward lower x when p_reverse is true and higher x otherwise; cells off the grid are
		/// dropped.
		/// </summary>
		public static Vector2[] GetSecondaryAttackerPositions(Vector2 p_position, bool p_reverse)
		{
			int posX = (int)p_position.x;
			int posY = (int)p_position.y;

			List<Vector2> ret = new List<Vector2>();

			// Above
			if (posY - 1 >= 0)
			{
				ret.Add(new Vector2(posX, posY - 1));
			}

			// Below
			if (posY + 1 < GridLimits.y)
			{
				ret.Add(new Vector2(posX, posY + 1));
			}

			if (p_reverse)
			{
				// Before
				if (posX - 1 >= 0)
				{
					ret.Add(new Vector2(posX - 1, posY));
				}
			}
			else
			{
				// After
				if (posX + 1 < GridLimits.x)
				{
					ret.Add(new Vector2(posX + 1, posY));
				}
			}


			return ret.ToArray();
		}

		/// <summary>
		/// Returns up to three cells: one straight step along x on one side and the two diagonals
		/// on the other side, with p_reverse swapping sides. From (2, 1) not reversed this gives
		/// (1, 1), (3, 0) and (3, 2).
		/// </summary>
		public static Vector2[] GetAttackerPositions(Vector2 p_position, bool p_reverse)
		{
			int posX = (int)p_position.x;
			int posY = (int)p_position.y;

			List<Vector2> ret = new List<Vector2>();

			if (p_reverse)
			{
				// After
				if (posX + 1 < GridLimits.x)
				{
					ret.Add(new Vector2(posX + 1, posY));
				}

				// Before - Above
				if (posX - 1 >= 0 && posY - 1 >= 0)
				{
					ret.Add(new Vector2(posX - 1, posY - 1));
				}

				// Before - Below
				if (posX - 1 >= 0 && posY + 1 < GridLimits.y)
				{
					ret.Add(new Vector2(posX - 1, posY + 1));
				}
			}
			else
			{
				// Before
				if (posX - 1 >= 0)
				{
					ret.Add(new Vector2(posX - 1, posY));
				}
				
				// After - Above
				if (posX + 1 < GridLimits.x && posY - 1 >= 0)
				{
					ret.Add(new Vector2(posX + 1, posY - 1));
				}
				
				// After - Below
				if (posX + 1 < GridLimits.x && posY + 1 < GridLimits.y)
				{
					ret.Add(new Vector2(posX + 1, posY + 1));
				}
			}

			return ret.ToArray();
		}

		#endregion // Util
	}
}
