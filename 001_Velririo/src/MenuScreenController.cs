using UnityEngine;

/// <summary>
/// The title screen: the game's name is said on showing, and its buttons start the single-player cup
/// or the online mode (through the age gate until multiplayer is unlocked), or open the ranking and
/// the options.
/// </summary>
public class MenuScreenController : CopatoonScreen
{
	protected override void OnEnable()
	{
		base.OnEnable();
		if (VoiceOverController.Instance != null)
		{
			VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Title);
		}
	}

	public void HandleSinglePlayerButton()
	{
		GameFlowController.Instance.IsSinglePlayer = true;
		UIController.Instance.ShowScreen(UIController.UIScreen.CountrySelection);
	}

	public void HandleMultiplayerButton()
	{
		GameFlowController.Instance.IsSinglePlayer = false;
		if (GameProfileController.Instance.Data.UnlockMultiplayer)
		{
			UIController.Instance.ShowScreen(UIController.UIScreen.CountrySelection);
		}
		else
		{
			UIController.Instance.ShowScreen(UIController.UIScreen.AgeConfirmation);
		}
	}

	public void HandleRankingButton()
	{
		UIController.Instance.ShowScreen(UIController.UIScreen.Ranking);
	}

	public void HandleOptionsButton()
	{
		UIController.Instance.ShowScreen(UIController.UIScreen.CNMenu);
	}
}
