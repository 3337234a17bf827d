using UnityEngine;

public class ItsDangerousToGoAlone : AchievementCondition
{
	protected void Awake()
	{
		_achievementID = Achievement.ItsDangerousToGoAlone;
		_achieved = false;
		_badgeName = "badge_name_itsdangeroustogoalone";
		_badgeIcon = "itsdangeroustogoalone";
		GameEventController.RegisterForEvent(gameObject, GameEventType.GoalScored, "AchievementCheck");
	}
	
	void Start()
	{
		// Only checked on mobile. Elsewhere the condition disables itself after Awake has already
		// registered for events.
		if(!GameFlowController.Instance.IsMobile)
		{
			gameObject.SetActive(false);
		}
	}
	
	protected override void AchievementCheck(object[] p_params)
	{
		//Unlocks the achievement once the player has scored 25 goals with the minions in multiplayer
		if(GameProfileController.Instance.Data.GoalsScoredWithMinionsInMultiplayer >= 25)
		{
			AchievementUnlocked();
		}
	}
}
