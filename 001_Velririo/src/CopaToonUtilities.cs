using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helpers shared by the AI, the teams and the game flow.
/// </summary>
public static class CopaToonUtilities
{
	/// <summary>
	/// The component whose object is nearest to the position, or null for an empty list.
	/// </summary>
	public static T GetClosestFromPosition<T>(this List<T> p_list, Vector3 p_position) where T : Component
	{
		T closest = null;
		float closestDistance = Mathf.Infinity;
		for (int i = 0; i < p_list.Count; i++)
		{
			float distance = Vector3.Distance(p_list[i].transform.position, p_position);
			if (distance < closestDistance)
			{
				closest = p_list[i];
				closestDistance = distance;
			}
		}
		return closest;
	}

	/// <summary>
	/// Where play is: the ball owner's position while someone holds the ball, else the ball's.
	/// </summary>
	public static Vector3 GetOwnerOrBallPosition()
	{
		TeamPlayer owner = Ball.Instance.GetOwner();
		return (owner != null) ? owner.transform.position : Ball.Instance.transform.position;
	}

	public static void Shuffle<T>(List<T> p_list)
	{
		for (int i = p_list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = p_list[i];
			p_list[i] = p_list[j];
			p_list[j] = swap;
		}
	}

	public static T RandomEnumValue<T>()
	{
		Array values = Enum.GetValues(typeof(T));
		return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
	}
}
