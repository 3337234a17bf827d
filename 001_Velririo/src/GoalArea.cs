/*
 * Holds a goal area's keeper reference; its trigger-stay callback does nothing.
 */
using UnityEngine;

public class GoalArea : MonoBehaviour 
{
	public TeamPlayer GoalKeeper;

	void OnTriggerStay(Collider p_collider)
	{
	}
}
