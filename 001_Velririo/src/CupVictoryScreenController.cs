/*
 * Shows the player team's crest on the cup victory screen, and returns to the main menu from its
 * button or from Android back.
 */
using UnityEngine;

public class CupVictoryScreenController : CopatoonScreen
{
	public UISprite Crest;

	public override void Show ()
	{
		Crest.spriteName = "team_" + GameFlowController.Instance.PlayerTeam.Team.ToString();

		base.Show ();
	}

	public void HandleMainMenuButton ()
	{
		UIController.Instance.QuitToMenu();
	}

	public override void HandleAndroidBackButton ()
	{
		HandleMainMenuButton ();
	}
}
