/*
 * Trigger callback on a goal collider that does nothing on entry.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
	void OnTriggerEnter (Collider p_collider)
	{
	}
}
