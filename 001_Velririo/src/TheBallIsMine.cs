/*
 * On each TackleOponent event, unlocks TheBallIsMine once the profile counts at least 100
 * multiplayer tackles; the event reaches AchievementCheck by its method name.
 */
using UnityEngine;

public class TheBallIsMine : AchievementCondition {

	protected void Awake () {
		
		_achievementID = Achievement.TheBallIsMine;
		_achieved      = false;
		
		_badgeName     = "badge_name_theballismine";
		_badgeIcon     = "theballismine";
		
		GameEventController.RegisterForEvent( gameObject, GameEventType.TackleOponent, "AchievementCheck" );
	}
	
	protected override void AchievementCheck( object[] p_params ) {
		
		if( GameProfileController.Instance.Data.TacklesHitInMultiplayer >= 100 ){
			
			AchievementUnlocked();
		}
	}
}
