/*
 * Unlocks CopatoonLegend after any won match once the profile counts at least 50 multiplayer wins;
 * the count itself is kept in the profile.
 */
using UnityEngine;

public class CopatoonLegend : AchievementCondition
{
	protected void Awake()
	{
		_achievementID = Achievement.CopatoonLegend;
		_achieved = false;
		_badgeName = "badge_name_copatoonlegend";
		_badgeIcon = "copatoonlegend";
		GameEventController.RegisterForEvent(gameObject, GameEventType.MatchWon, "AchievementCheck");
	}

	protected override void AchievementCheck(object[] p_params)
	{	
		if(GameProfileController.Instance.Data.MatchesWonMultiplayer >= 50)
		{
			AchievementUnlocked();
		}
	}
}
