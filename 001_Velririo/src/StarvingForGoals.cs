/*
 * Unlocks StarvingForGoals when, at a GoalScored event, the profile's multiplayer goal count has
 * reached 100; the event system calls AchievementCheck by name.
 */
using UnityEngine;

public class StarvingForGoals : AchievementCondition {

	protected void Awake () {
				
		_achievementID = Achievement.StarvingForGoals;
		_achieved      = false;

		_badgeName     = "badge_name_starvingforgoals";
		_badgeIcon     = "starvingforgoals";

		GameEventController.RegisterForEvent( gameObject, GameEventType.GoalScored, "AchievementCheck" );
	}
	
	protected override void AchievementCheck( object[] p_params ) {
		
		if( GameProfileController.Instance.Data.GoalsScoredMultiplayer >= 100 ){

			AchievementUnlocked();
		}
	}
}
