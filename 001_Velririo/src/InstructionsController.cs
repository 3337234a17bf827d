using UnityEngine;

/// <summary>
/// The controls panel shown in a match: Show and Hide switch it on and off.
/// </summary>
public class InstructionsController : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
