using UnityEngine;

/// <summary>
/// Shows the ball's effects ("kick", "charged_kick", "pass", "charging"): each is a child object of the
/// ball, named after it, switched on to play and off to stop.
/// </summary>
public class BallFeedbackDispatcher : MonoBehaviour
{
	public void PlayFeedback(string p_feedback)
	{
		Transform feedback = transform.Find(p_feedback);
		if (feedback != null)
		{
			feedback.gameObject.SetActive(true);
		}
	}

	public void StopAllFeedbacks()
	{
		foreach (Transform feedback in transform)
		{
			feedback.gameObject.SetActive(false);
		}
	}
}
