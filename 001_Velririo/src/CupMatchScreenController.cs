/*
 * Fills the cup match intro with both teams' localized names and crests and the match number
 * label, and sets up the cup first when no game is running. StartGame moves the cup on and starts
 * the next match. Back goes to PreviousScreenIfInGame during a game, otherwise to PreviousScreen.
 */
using UnityEngine;

public class CupMatchScreenController : CopatoonScreen
{
	public UIController.UIScreen PreviousScreenIfInGame;
	public UIController.TeamUIElements LeftTeamElements;
	public UIController.TeamUIElements RightTeamElements;
	public UILabel MatchNumberLabel;

	public override void Show ()
	{
		// Read before SetupCup runs, so the label uses this value. In a game it shows one more: a
		// CurrentCupMatch of 1 reads the key cup_match_number_2.
		int matchNumber = GameFlowController.Instance.CurrentCupMatch;
		if (!GameFlowController.Instance.InGame)
		{
			GameFlowController.Instance.SetupCup();
		}
		else
		{
			matchNumber++;
		}
		
		LeftTeamElements.TeamNameLabel.text = GameMapper.GetLocalizedTeamName(GameFlowController.Instance.PlayerTeam.Team).ToUpper();
		// Crest sprite names are "team_" followed by the team enum name.
		LeftTeamElements.Crest.spriteName = "team_" + GameFlowController.Instance.PlayerTeam.Team.ToString();
		
		RightTeamElements.TeamNameLabel.text = GameMapper.GetLocalizedTeamName(GameFlowController.Instance.OpponentTeam.Team).ToUpper();
		RightTeamElements.Crest.spriteName = "team_" + GameFlowController.Instance.OpponentTeam.Team.ToString();
		
		string matchNameLoc = "cup_match_number_" + matchNumber.ToString();
		MatchNumberLabel.text = Localization.Get(matchNameLoc).ToUpper();
		
		base.Show ();
	}

	public void StartGame ()
	{
		// The cup is iterated before UIController starts the next match.
		GameFlowController.Instance.IterateCupGame();
        UIController.Instance.NextMatch ();
    }
	
	public override void ShowPreviousScreen ()
	{
		if (UIController.Instance != null)
		{
			if (GameFlowController.Instance.InGame)
			{
				UIController.Instance.ShowScreen (PreviousScreenIfInGame);
			}
			else
			{
				UIController.Instance.ShowScreen (PreviousScreen);
			}
		}
	}
	
	public override void HandleAndroidBackButton ()
	{
		ShowPreviousScreen ();
	}
}
