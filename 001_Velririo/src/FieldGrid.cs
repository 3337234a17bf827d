using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class FieldGrid
{
	private Vector3[] m_worldLimits;
	private Vector2 m_gridLimits;
	private Vector2 m_cellSize;
	private Vector2 m_halfCellSize;

	private Rect?[,] m_rectGrid = null;
	private HashSet<Vector2> m_positiveList = null;
	private bool m_usePositiveList = false;
	private int[,] m_intGrid = null;

	// last return lists using the methods on this class
	Vector2 m_lastAdjacentPosition;
	Vector2 m_lastAxisPosition;
	Vector2 m_lastSecondaryPosition;
	Vector2 m_lastGoalkeeperPosition;
	Vector2 m_lastAttackerPosition;
	
	bool m_lastAxisAxis;
	bool m_lastSecondarySide;
	bool m_lastGoalkeeperSide;
	bool m_lastAttackerSide;

	List<Vector2> m_adjacentPositionsList = null;
	List<Vector2> m_axisPositionsList = null;
	List<Vector2> m_secondaryPositionsList = null;
	List<Vector2> m_goalkeeperPassPositionsList = null;
	List<Vector2> m_attackerPositionsList = null;

	public FieldGrid(Vector3 p_worldBotLeft, Vector3 p_worldTopRight, 
	                 Vector2 p_gridSize, int p_startingValue = -1, bool p_usePositiveList = true)
	{
		m_worldLimits = new Vector3[] { p_worldBotLeft, p_worldTopRight };

		m_gridLimits = p_gridSize;
		m_cellSize = new Vector2((m_worldLimits[1].x - m_worldLimits[0].x)/m_gridLimits.x, 
		                         (m_worldLimits[1].z - m_worldLimits[0].z)/m_gridLimits.y);
		m_halfCellSize = new Vector2(m_cellSize.x/2, m_cellSize.y/2);

		// Size is set by the truncated float limits. Every index is clamped by the indexer, so
		// out-of-range writes land on the border cells.
		m_intGrid = new int[(int)m_gridLimits.x, (int)m_gridLimits.y];
		m_rectGrid = new Rect?[(int)m_gridLimits.x, (int)m_gridLimits.y];
		m_positiveList = new HashSet<Vector2>();
		m_usePositiveList = p_usePositiveList;

		// default last lists return values
		m_lastAdjacentPosition = new Vector2(-1, -1);
		m_lastAttackerPosition = new Vector2(-1, -1);
		m_lastAxisPosition = new Vector2(-1, -1);
		m_lastGoalkeeperPosition = new Vector2(-1, -1);
		m_lastSecondaryPosition = new Vector2(-1, -1);

		m_lastAxisAxis = false;
		m_lastSecondarySide = false;
		m_lastGoalkeeperSide = false;
		m_lastAttackerSide = false;

		m_adjacentPositionsList = new List<Vector2>(9);
		m_axisPositionsList = new List<Vector2>((int)Mathf.Max(m_gridLimits.x, m_gridLimits.y));
		m_secondaryPositionsList = new List<Vector2>(2 + (int)Mathf.Max(m_gridLimits.x, m_gridLimits.y));
		m_goalkeeperPassPositionsList = new List<Vector2>(2 * (int)(m_gridLimits.y));
		m_attackerPositionsList = new List<Vector2>(3);

		Reset(p_startingValue);
	}

	public Vector3[] WorldLimits
	{ 
		get
		{ 
			return m_worldLimits; 
		}
	}

	public Vector2 GridLimits
	{ 
		get
		{ 
			return m_gridLimits; 
		}
	}

	public Vector2 CellSize
	{ 
		get
		{ 
			return m_cellSize; 
		}
	}

	public Vector2 HalfCellSize
	{ 
		get
		{ 
			return m_halfCellSize; 
		}
	}

	/// <summary>
	/// Gets or sets the <see cref="FieldGrid"/>.
	/// </summary>
	/// <param name="i">int</param>
	/// <param name="j">int</param>
	public int this[int i, int j]
	{ 
		get
		{ 
			// Clamps instead of throwing. Example: with 10 columns, i = -1 maps to 0 and i = 12
			// maps to 9.
			int x = Mathf.Clamp(i, 0, (int)m_gridLimits.x - 1);
			int y = Mathf.Clamp(j, 0, (int)m_gridLimits.y - 1);
			return m_intGrid[x, y]; 
		}
		set
		{ 
			int x = Mathf.Clamp(i, 0, (int)m_gridLimits.x - 1);
			int y = Mathf.Clamp(j, 0, (int)m_gridLimits.y - 1);
		    
		    m_intGrid[x, y] = value;
			// The positive-list set mirrors the non-negative cells, but only for writes made
			// through this indexer.
			if (m_usePositiveList)
			{
				if (value >= 0)
				{
					m_positiveList.Add(new Vector2(x, y));
				}
				else
				{
					m_positiveList.Remove(new Vector2(x, y));
				}
			}
		}
	}

	/// <summary>
	/// Indexer which accepts Vector2 type.
	/// </summary>
	public int this[Vector2 p_gridPosition]
	{ 
		get
		{ 
			return this[(int)p_gridPosition.x, (int)p_gridPosition.y]; 
		}
		set
		{ 
			this[(int)p_gridPosition.x, (int)p_gridPosition.y] = value; 
		}
	}

	/// <summary>
	/// Indexer which accepts Vector3 type.
	/// </summary>
	public int this[Vector3 p_worldPosition]
	{ 
		get
		{ 
			return this[this.WorldToGrid(p_worldPosition)]; 
		}
		set
		{ 
			this[this.WorldToGrid(p_worldPosition)] = value; 
		}
	}

	/// <summary>
	/// Indexer which accepts MonoBehaviour type.
	/// </summary>
	public int this[MonoBehaviour p_component]
	{ 
		get
		{ 
			return this[p_component.transform.position]; 
		}
		set
		{ 
			this[p_component.transform.position] = value;
		}
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < (int)m_gridLimits.y; ++i)
		{
			for (int j = 0; j < (int)m_gridLimits.x; ++j)
			{
				sb.Append(m_intGrid[j, i] + " ");
			}
			sb.Append("\n");
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Resets the field grid to p_value.
	/// </summary>
	/// <param name="p_value">int value to reset the field grid</param>
	public void ResetPositive(int p_value = -1)
	{
		// Touches only the tracked non-negative cells, in O(positives), and leaves negative cells
		// as they are.
		foreach (Vector2 position in m_positiveList)
		{
			m_intGrid[(int)(position.x), (int)(position.y)] = p_value;
		}

		m_positiveList.Clear();
	}
	
	/// <summary>
	/// Resets the whole field grid to p_value.
	/// </summary>
	/// <param name="p_value">int value to reset the field grid</param>
	private void Reset(int p_value)
	{
		for (int i = 0; i < m_gridLimits.x; ++i)
		{
			for (int j = 0; j < m_gridLimits.y; ++j)
			{
				this[i, j] = p_value;
			}
		}
	}
	
	/// <summary>
	/// Finds the closest positive cell to the closest contained in the 
	/// asked list, if the contained has a non positive value it moves to the next closest.
	/// </summary>
	/// <returns>The closest positive.</returns>
	public Vector2 FindClosestPositive(Vector2 p_fromPosition)
	{
		return FindClosestPositive(GridToWorld(p_fromPosition));
	}

	/// <summary>
	/// Finds the closest positive cell to the closest contained in the 
	/// asked list, if the contained has a non positive value it moves to the next closest.
	/// </summary>
	/// <returns>The closest positive.</returns>
	public Vector2 FindClosestPositive(Vector3 p_fromPosition)
	{
		if (!m_usePositiveList)
		{
			Debug.LogWarning("Positive list not active!");
			return this.WorldToGrid(p_fromPosition);
		}
		
		if (m_positiveList.Count <= 0)
		{
			return this.WorldToGrid(p_fromPosition);
		}

		Vector2 closestSpace = Vector2.zero;
		// The best score is the highest value of cell value minus world distance, so high-valued
		// cells can beat nearer ones. It starts at MinValue, so the first entry always wins.
		float bestScore = float.MinValue;

		foreach (Vector2 position in m_positiveList)
		{
			int x = (int)(position.x);
			int y = (int)(position.y);


			float score = m_intGrid[x, y] - Vector3.Distance(p_fromPosition, GridToWorld(position));
			if (score > bestScore)
			{
				closestSpace = position;
				bestScore = score;
			}
		}
		
		return closestSpace;
	}
	
	/// <summary>
	/// _worlds to grid.
	/// </summary>
	/// <returns>The _worlds to grid.</returns>
	/// <param name="p_worldPosition">P_world position.</param>
	public Vector2 WorldToGrid(Vector3 p_worldPosition)
	{
		// Positions off the field are clamped onto it first, so the result is always inside the grid.
		float px = Mathf.Clamp(p_worldPosition.x, this.WorldLimits[0].x, this.WorldLimits[1].x - 1);
		float py = Mathf.Clamp(p_worldPosition.z, this.WorldLimits[0].z, this.WorldLimits[1].z - 1);
		
		px = px - m_worldLimits[0].x;
		py = py - m_worldLimits[0].z;
		
		// Fractional cell coordinates are returned. Example: x = 7.5 with a cell width of 2 and a
		// minimum of 0 gives 3.75. Callers truncate them.
		float gridX = (px / m_cellSize.x);
		float gridY = (py / m_cellSize.y);
		
		return new Vector2(gridX, gridY);
	}
	
	/// <summary>
	/// _grids to world_center.
	/// </summary>
	/// <returns>The _grids to world_center.</returns>
	/// <param name="p_gridPosition">P_grid position.</param>
	public Vector3 GridToWorld(Vector2 p_gridPosition)
	{		
		// Clamps into the grid, then truncates. The result is the world centre of the cell, with y
		// taken from the lower-left corner.
		int x = (int)Mathf.Clamp(p_gridPosition.x, 0, GridLimits.x-1);
		int y = (int)Mathf.Clamp(p_gridPosition.y, 0, GridLimits.y-1);
		
		float px = x * m_cellSize.x + m_halfCellSize.x;
		float py = 0;
		float pz = y * m_cellSize.y + m_halfCellSize.y;
		
		Vector3 offset = new Vector3(px, py, pz);
	    return m_worldLimits[0] + offset;
	}
	
	/// <summary>
	/// Returns the nearest grid cell world center
	/// </summary>
	/// <returns>The nearest grid cell world center </returns>
	public Vector3 WorldToGridCenter(Vector3 p_worldPosition)
	{
		return GridToWorld(WorldToGrid(p_worldPosition));
	}
	
	/// <summary>
	/// Gets the world rect having the cell center as its center
	/// </summary>
	/// <returns>The world rect having the cell center as its center</returns>
	/// <param name="p_gridPosition">P_grid position.</param>
	public Rect GridToRect(Vector2 p_gridPosition)
	{
		// Rects are cached lazily per cell. The index here is not clamped, so out-of-range cells
		// throw.
		Rect? rect = m_rectGrid[(int)p_gridPosition.x, (int)p_gridPosition.y];
		if (rect != null)
		{
			return rect ?? default(Rect);
		}

		float minX = m_worldLimits[0].x + p_gridPosition.x * m_cellSize.x;
		float maxX = Mathf.Clamp(m_worldLimits[0].x + (p_gridPosition.x + 1) * m_cellSize.x, m_worldLimits[0].x, m_worldLimits[1].x);
		float minY = m_worldLimits[0].z + p_gridPosition.y * m_cellSize.y;
		float maxY = Mathf.Clamp(m_worldLimits[0].z + (p_gridPosition.y + 1) * m_cellSize.y, m_worldLimits[0].z, m_worldLimits[1].z);
		rect = Rect.MinMaxRect(minX, minY, maxX, maxY);
		m_rectGrid[(int)p_gridPosition.x, (int)p_gridPosition.y] = rect;
		
		return rect ?? default(Rect);
	}
	
	/// <summary>
	/// _worlds to grid _world center.
	/// </summary>
	/// <returns>Returns the rect with world center 
	/// as center (not the cell!)</returns>
	/// <param name="p_worldPosition">P_world position.</param>
	public Rect WorldToRect(Vector3 p_worldPosition)
	{
		return GridToRect(WorldToGrid(p_worldPosition));
	}
	
	// Optimization tradeoff
	public List<Vector2> GetAdjacentPositions(Vector2 p_position)
	{
		// Returns the shared list when the same input comes again. Callers must not keep or change
		// it across calls. This cache key is never updated, so the adjacent list is rebuilt on
		// every call.
		if (p_position == m_lastAdjacentPosition)
		{
			return m_adjacentPositionsList;
		}
		
		m_adjacentPositionsList.Clear();
		
		int x = (int)(p_position.x);
		int y = (int)(p_position.y);
		int minX = x - 1 < 0 ? x : x - 1;
		int minY = y - 1 < 0 ? y : y - 1;
		// The last column or row has no neighbour past the edge.
		int maxX = x + 1 >= m_gridLimits.x ? x : x + 1;
		int maxY = y + 1 >= m_gridLimits.y ? y : y + 1;
		
		for (int i = minX; i <= maxX; ++i)
		{
			for (int j = minY; j <= maxY; ++j)
			{
				m_adjacentPositionsList.Add(new Vector2(i, j));
			}
		}
		
		return m_adjacentPositionsList;
	}
	
	// Optimization tradeoff
	public List<Vector2> GetAxisPositions(Vector2 p_position, bool p_xAxis)
	{
		if (p_position == m_lastAxisPosition && p_xAxis == m_lastAxisAxis)
		{
			return m_axisPositionsList;
		}
		
		m_axisPositionsList.Clear();
		
		int x = (int)(p_position.x);
		int y = (int)(p_position.y);
		
		if (p_xAxis)
		{
			for (int i = 0; i < m_gridLimits.x; ++i)
			{
				if (i == x)
				{
					continue;
				}

				m_axisPositionsList.Add(new Vector2(i, y));
			}
		}
		else
		{
			for (int j = 0; j < m_gridLimits.y; ++j)
			{
				if (j == y)
				{
					continue;
				}

				m_axisPositionsList.Add(new Vector2(x, j));
			}
		}
		
		return m_axisPositionsList;
	}
	
	// Optimization tradeoff
	public List<Vector2> GetSecondaryPositions(Vector2 p_position, bool p_leftSide)
	{
		if (p_position == m_lastSecondaryPosition && p_leftSide == m_lastSecondarySide)
		{
			return m_secondaryPositionsList;
		}
		
		m_secondaryPositionsList.Clear();

		int x = (int)(p_position.x);
		int y = (int)(p_position.y);
		
		if (p_leftSide)
		{
			if (x - 1 >= 0)
			{
				if (y + 1 < m_gridLimits.y)
				{
					m_secondaryPositionsList.Add(new Vector2(x - 1, y + 1));
				}

				if (y - 1 >= 0)
				{
					m_secondaryPositionsList.Add(new Vector2(x - 1, y - 1));
				}
			}
		}
		else if (x + 1 < m_gridLimits.x)
		{
			if (y + 1 < m_gridLimits.y)
			{
				m_secondaryPositionsList.Add(new Vector2(x + 1, y + 1));
			}
			
			if (y - 1 >= 0)
			{
				m_secondaryPositionsList.Add(new Vector2(x + 1, y - 1));
			}
		}

		// The column cells are appended after the diagonal ones. This call also refreshes the axis
		// cache list.
		m_secondaryPositionsList.AddRange(GetAxisPositions(p_position, false));
		
		return m_secondaryPositionsList;
	}
	
	// Optimization tradeoff
	public List<Vector2> GetGoalkeeperPassPositions(Vector2 p_position, bool p_leftSide)
	{

		if (p_position == m_lastGoalkeeperPosition && p_leftSide == m_lastGoalkeeperSide)
		{
			return m_goalkeeperPassPositionsList;
		}
		
		m_goalkeeperPassPositionsList.Clear();
		
		int x = (int)(p_position.x);
		
		if (p_leftSide)
		{
			// Takes whole columns two and three cells toward the rival side, skipping any that
			// fall off the grid.
			if (x + 2 < m_gridLimits.x)
			{
				for (int j = 0; j < m_gridLimits.y; ++j)
				{
					m_goalkeeperPassPositionsList.Add(new Vector2(x + 2, j));
				}
			}
			
			if (x + 3 < m_gridLimits.x)
			{
				for (int j = 0; j < m_gridLimits.y; ++j)
				{
					m_goalkeeperPassPositionsList.Add(new Vector2(x + 3, j));
				}
			}
		}
		else
		{
			if (x - 2 >= 0)
			{
				for (int j = 0; j < m_gridLimits.y; ++j)
				{
					m_goalkeeperPassPositionsList.Add(new Vector2(x - 2, j));
				}
			}
			
			if (x - 3 >= 0)
			{
				for (int j = 0; j < m_gridLimits.y; ++j)
				{
					m_goalkeeperPassPositionsList.Add(new Vector2(x - 3, j));
				}
			}
		}
		
		return m_goalkeeperPassPositionsList;
	}
	
	// Optimization tradeoff
	public List<Vector2> GetAttackerPositions(Vector2 p_position, bool p_leftSide)
	{
		if (p_position == m_lastAttackerPosition && p_leftSide == m_lastAttackerSide)
		{
			return m_attackerPositionsList;
		}
		
		m_attackerPositionsList.Clear();
		
		int x = (int)(p_position.x);
		int y = (int)(p_position.y);
		
		if (p_leftSide)
		{
			if (x - 1 >= 0)
			{
				m_attackerPositionsList.Add(new Vector2(x - 1, y));
			}
			
			if (x + 1 < m_gridLimits.x)
			{
				// At the bottom edge, the lower diagonal is swapped for a cell two rows up. The
				// top edge mirrors this.
				if (y - 1 >= 0)
				{
					m_attackerPositionsList.Add(new Vector2(x + 1, y - 1));
				}
				else if (y + 2 < m_gridLimits.y)
				{
					m_attackerPositionsList.Add(new Vector2(x + 1, y + 2));
				}

				if (y + 1 < m_gridLimits.y)
				{
					m_attackerPositionsList.Add(new Vector2(x + 1, y + 1));
				}
				else if (y - 2 >= 0)
				{
					m_attackerPositionsList.Add(new Vector2(x + 1, y - 2));
				}
			}
		}
		else
		{
			if (x + 1 < m_gridLimits.x)
			{
				m_attackerPositionsList.Add(new Vector2(x + 1, y));
			}
			
			if (x - 1 >= 0)
			{
				if (y - 1 >= 0)
				{
					m_attackerPositionsList.Add(new Vector2(x - 1, y - 1));
				}
				else if (y + 2 < m_gridLimits.y)
				{
					m_attackerPositionsList.Add(new Vector2(x - 1, y + 2));
				}

				if (y + 1 < m_gridLimits.y)
				{
					m_attackerPositionsList.Add(new Vector2(x - 1, y + 1));
				}
				else if (y - 2 >= 0)
				{
					m_attackerPositionsList.Add(new Vector2(x - 1, y - 2));
				}
			}
		}
		
		return m_attackerPositionsList;
	}

	/// <summary>
	/// Uses the x/z plane of the world point as a 2D point.
	/// </summary>
	public static float DistancePointToRectangle(Vector3 p_point, Rect p_rect)
	{
		return DistancePointToRectangle(new Vector2(p_point.x, p_point.z), p_rect);
	}

	/// This function utilises Voroni math to determine where about a point
	/// is distributed in relation to a rectangle. The code determines where 
	/// about the point is distrubuted (Top-Left, Left, Bottom-Left e.t.c) and
	/// then finds the shortest distance from that point to the rectangle.
	/// http://www.gamedev.net/topic/425439-distance-between-a-point-and-a-rectangle-tldr-in-post/
	public static float DistancePointToRectangle(Vector2 point, Rect rect)
	{
		if (point.x< rect.xMin)
		{
			if (point.y < rect.yMin)
			{
				return (point-new Vector2(rect.xMin, rect.yMin)).magnitude;
			}
			
			if (point.y > rect.yMax)
			{
				return (point - new Vector2(rect.xMin, rect.yMax)).magnitude;
			}
			
			return rect.xMin - point.x;
		}
		else if (point.x > rect.xMax)
		{
			// Corner Case
			if (point.y < rect.yMin)
			{
				return (point-new Vector2(rect.xMax, rect.yMin)).magnitude;
			}
			
			if (point.y > rect.yMax)
			{
				return (point-new Vector2(rect.xMax, rect.yMax)).magnitude;
			}
			
			return point.x - rect.xMax;
		}
		
		// Case in which the point is in the middle x wise
		// Point is above the rectangle
		if (point.y < rect.yMin)
		{
			return rect.yMin - point.y;
		}
		
		// Point is below the rectangle
		if (point.y > rect.yMax)
		{
			return point.y - rect.yMax;
		}
		
		// Point is inside of the rectangle, but this should be caught within another function
		// Failsafe just in case for some reason
		return 0;
	}
}
