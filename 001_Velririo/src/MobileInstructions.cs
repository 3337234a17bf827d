using UnityEngine;

/// <summary>
/// The tutorial shown before the first single-player match; a tap (OnClick) closes it and the match
/// goes on.
/// </summary>
public class MobileInstructions : MonoBehaviour
{
	void OnClick()
	{
		gameObject.SetActive(false);
		GameController.Instance.ContinueGameAfterInstructions();
	}
}
