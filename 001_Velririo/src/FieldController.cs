/*
 * Answers position queries against the field's volumes (whole field, goal areas, penalty areas and
 * goals) using each collider's axis-aligned bounds. It also clamps a round object's proposed move
 * so the object stays within a chosen volume. Every member is static and reaches the colliders
 * through a lazily created singleton. GetBoundDisplacement builds on IsInside and
 * GetClosestPointInside, and both of those turn the enum into a collider through GetFieldCollider.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldController : MonoBehaviour 
{
	public Collider FieldCollider; 
	public Collider RightGoalAreaCollider;
	public Collider RightPenaltyAreaCollider;
	public Collider RightGoalCollider;
	public Collider LeftGoalAreaCollider;
	public Collider LeftPenaltyAreaCollider;
	public Collider LeftGoalCollider;
	
	private static FieldController m_instance;
    
	/// <summary>
	/// Scratch lists reused by GetBoundDisplacement and cleared on each call. They are shared
	/// static state, so calls must not overlap.
	/// </summary>
	private static List<Vector3> m_directionList = new List<Vector3>();
	private static List<Vector3> m_pointsList = new List<Vector3>();
	private static Vector3 m_northVector = new Vector3(0, 0, 1);
	private static Vector3 m_southVector = new Vector3(0, 0, -1);
	private static Vector3 m_eastVector = new Vector3(1, 0, 0);
	private static Vector3 m_westVector = new Vector3(-1, 0, 0);
    
	public static FieldController Instance
	{
		get 
		{
			// Lookup order is an existing scene object, then a FieldController prefab from
			// Resources, then an empty object with a bare component whose colliders are all
			// unassigned.
			if (m_instance == null)
			{
                m_instance = FindObjectOfType(typeof(FieldController)) as FieldController;
				if (m_instance == null)
				{
					Object prefab = Resources.Load("FieldController");
					GameObject instance = prefab != null ? Instantiate(prefab) as GameObject : null;
                    if (instance != null)
                    {
                        m_instance = instance.GetComponent<FieldController>();
                    }
                }
                
				if (m_instance == null)
				{
					GameObject instance = new GameObject("_FieldController");
					m_instance = instance.AddComponent<FieldController>();
				}
			}
			return m_instance;
		}
	}
    
	public static bool IsInside (Vector3 p_point, FieldColliderChoice p_choice)
	{
		Collider collider = GetFieldCollider(p_choice);
		// Bounds are axis-aligned boxes, so for a rotated or non-box collider a wider region
		// counts as inside.
		return collider.bounds.Contains(p_point);
	}
    
	public static Vector3 GetClosestPointInside (Vector3 p_point, FieldColliderChoice p_choice)
	{
		Collider collider = GetFieldCollider(p_choice);
		// A point already inside the bounds is returned unchanged.
		return collider.ClosestPointOnBounds(p_point);
	}
    
	/// <summary>
	/// Tests four probe points one radius north, south, east and west of the destination. Example:
	/// position (0,0,0), radius 1, move (5,0,0) and field x from -5 to 5. Only the east probe
	/// (6,0,0) is outside, so (5,0,0) minus direction (1,0,0) minus position gives (4,0,0), and the
	/// object's edge just touches the boundary. With no probe outside, the move is returned
	/// unchanged.
	/// </summary>
	public static Vector3 GetBoundDisplacement(Vector3 p_movement, Vector3 p_objectPosition, float p_objectRadius,
        FieldColliderChoice p_collider)
	{
		Vector3 desiredPoint = p_movement + p_objectPosition;
		Vector3 northDirection = p_objectRadius * m_northVector;
		Vector3 southDirection = p_objectRadius * m_southVector;
		Vector3 eastDirection = p_objectRadius * m_eastVector;
		Vector3 westDirection = p_objectRadius * m_westVector;
		//fill arrays
		m_directionList.Clear();
		m_directionList.Add(northDirection);
		m_directionList.Add(southDirection);
		m_directionList.Add(eastDirection);
		m_directionList.Add(westDirection);

        m_pointsList.Clear();
		m_pointsList.Add(desiredPoint + northDirection);
		m_pointsList.Add(desiredPoint + southDirection);
		m_pointsList.Add(desiredPoint + eastDirection);
		m_pointsList.Add(desiredPoint + westDirection);

        Vector3 avgPoint = Vector3.zero;
        Vector3 combinedDirection = Vector3.zero; 
        bool isAnyOutside = false;
		for (int i = 0; i < m_pointsList.Count; i++)
		{
			// if the point is outside, let's get the average point outside
			// and we will get the closest point inside the field to it
            if (!IsInside(m_pointsList[i], p_collider))
			{
				combinedDirection += m_directionList[i];
                // Outside probes are folded into a running pairwise average that starts from the
                // first one.
                if (avgPoint.Equals(Vector3.zero))
					avgPoint = m_pointsList[i];
				else
					avgPoint = (avgPoint + m_pointsList[i]) / 2;
                isAnyOutside = true;
			}
		}
		
        if (isAnyOutside)
		{
			return GetClosestPointInside(avgPoint, p_collider) - combinedDirection - p_objectPosition;
		}
		return p_movement;
	}
    
	public static Collider GetFieldCollider(FieldColliderChoice p_choice)
	{
		switch(p_choice)
		{
			case FieldColliderChoice.Field:
				return Instance.FieldCollider;
			case FieldColliderChoice.LefftGoalArea:
				return Instance.LeftGoalAreaCollider;
			case FieldColliderChoice.RightGoalArea:
				return Instance.RightGoalAreaCollider;
			case FieldColliderChoice.LeftGoal:
				return Instance.LeftGoalCollider;
			case FieldColliderChoice.RightGoal:
				return Instance.RightGoalCollider;
			case FieldColliderChoice.LeftPenaltyArea:
				return Instance.LeftPenaltyAreaCollider;
			case FieldColliderChoice.RightPenaltyArea:
				return Instance.RightPenaltyAreaCollider;
			default:
                Debug.LogError(p_choice + " is not a valid Field Collider option.");
				return null;
		}
	}
}
