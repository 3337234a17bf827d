using UnityEngine;

/// <summary>
/// Shown after a lost match: the cup (or the online match) is over, and the button goes back to the
/// menu.
/// </summary>
public class DefeatScreenController : CopatoonScreen
{
	public void HandleMainMenuButton()
	{
		UIController.Instance.QuitToMenu();
	}

	public override void HandleAndroidBackButton()
	{
		HandleMainMenuButton();
	}
}
