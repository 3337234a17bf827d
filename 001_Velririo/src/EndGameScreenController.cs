using UnityEngine;

/// <summary>
/// Shown when a match ends: the final score, then on continue the victory or the defeat screen. After
/// a won cup match the cup moves on here: the victory screen then leads to the next cup match, or to
/// the cup victory once the cup is won.
/// </summary>
public class EndGameScreenController : CopatoonScreen
{
	public UIController.TeamUIElements LeftTeam;
	public UIController.TeamUIElements RightTeam;

	/// <summary>
	/// Filled when switched on: it is the first screen of the match's scene, which UIController only
	/// switches on.
	/// </summary>
	protected override void OnEnable()
	{
		GameFlowController flow = GameFlowController.Instance;
		GameFlowController.TeamMatchInfo left = flow.PlayerIsLeftTeam ? flow.PlayerTeam : flow.LastOpponentTeam;
		GameFlowController.TeamMatchInfo right = flow.PlayerIsLeftTeam ? flow.LastOpponentTeam : flow.PlayerTeam;
		LeftTeam.ScoreLabel.text = left.FinalScore.ToString();
		RightTeam.ScoreLabel.text = right.FinalScore.ToString();
	}

	public void HandleContinueButton()
	{
		if (!GameFlowController.Instance.PlayerWon)
		{
			UIController.Instance.ShowScreen(UIController.UIScreen.EndGameDefeat);
			return;
		}
		VictoryScreenController victory = (VictoryScreenController)UIController.Instance.GetScreen(UIController.UIScreen.EndGameVictory);
		victory.FillVictoryScreen();
		if (GameFlowController.Instance.IsSinglePlayer)
		{
			victory.NextScreen = GameFlowController.Instance.CheckCupGame() ? UIController.UIScreen.CupVictory : UIController.UIScreen.CupMatchmaking;
		}
		UIController.Instance.ShowScreen(UIController.UIScreen.EndGameVictory);
	}
}
