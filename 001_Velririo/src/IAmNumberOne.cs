/*
 * Unlocks IAmNumberOne whenever the FinishSinglePlayerMode event reaches it, with no further
 * condition.
 */
using UnityEngine;

public class IAmNumberOne : AchievementCondition
{
	protected void Awake()
	{
		_achievementID = Achievement.IAmNumberOne;
		_achieved = false;
		_badgeName = "badge_name_iamthenumber1";
		_badgeIcon = "iamthenumber1";
		GameEventController.RegisterForEvent(gameObject, GameEventType.FinishSinglePlayerMode, "AchievementCheck");
	}
	
	protected override void AchievementCheck(object[] p_params)
	{
		AchievementUnlocked();
	}
}
