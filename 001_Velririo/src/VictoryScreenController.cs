/*
 * Fills the victory screen from GameFlowController. It switches between single- and multiplayer
 * widgets, shows both teams' final scores and captain crests on the player's actual side, and sets
 * a large crest for the player's team.
 */
using UnityEngine;

public class VictoryScreenController : CopatoonScreen
{
    public UISprite BigCrest;
    public UIController.TeamUIElements LeftTeam;
    public UIController.TeamUIElements RightTeam;
    public GameObject SPElements;
    public GameObject MPElements;
    public FlagTintComponent CountryFlag;

    public void FillVictoryScreen()
    {
        // Only multiplayer shows the country flag, which is set to the player team's country.
        if (GameFlowController.Instance.IsSinglePlayer)
        {
			SPElements.SetActive(true);
            MPElements.SetActive(false);
        }
        else
        {
			SPElements.SetActive(false);
            MPElements.SetActive(true);
            CountryFlag.SetCountry(GameFlowController.Instance.PlayerTeam.Country);
        }

        // The opponent comes from LastOpponentTeam. Sides follow PlayerIsLeftTeam, in the same way
        // as in the HUD.
        GameFlowController.TeamMatchInfo leftTeam = null;
        GameFlowController.TeamMatchInfo rightTeam = null;
        if (GameFlowController.Instance.PlayerIsLeftTeam)
        {
            leftTeam = GameFlowController.Instance.PlayerTeam;
            rightTeam = GameFlowController.Instance.LastOpponentTeam;
        }else
        {
            leftTeam = GameFlowController.Instance.LastOpponentTeam;
            rightTeam = GameFlowController.Instance.PlayerTeam;
        }
            LeftTeam.ScoreLabel.text = leftTeam.FinalScore.ToString();
            // The crest sprite name is the captain's enum name in lower case.
            LeftTeam.Crest.spriteName = leftTeam.Captain.ToString().ToLower();

            RightTeam.ScoreLabel.text = rightTeam.FinalScore.ToString();
            RightTeam.Crest.spriteName = rightTeam.Captain.ToString().ToLower();

            // Unlike the small crests, this name is "team_" plus the Team enum name, without
            // lower-casing.
            BigCrest.spriteName = "team_" + GameFlowController.Instance.PlayerTeam.Team.ToString();
    }
}
