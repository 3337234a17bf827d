/*
 * On each MatchWon event, unlocks TheresNoPressure once the profile counts 10 or more multiplayer
 * golden-goal wins; Start deactivates the object unless GameFlowController reports a mobile
 * platform.
 */
using UnityEngine;

public class TheresNoPressure : AchievementCondition {

	protected void Awake () {
		
		_achievementID = Achievement.TheresNoPressure;
		_achieved      = false;
		
		_badgeName     = "badge_name_theresnopressure";
		_badgeIcon     = "theresnopressure";
		
		GameEventController.RegisterForEvent( gameObject, GameEventType.MatchWon, "AchievementCheck" );
	}

	private void Start(){
		if (!GameFlowController.Instance.IsMobile)
			gameObject.SetActive(false);
	}

	protected override void AchievementCheck( object[] p_params ) {
		
		if( GameProfileController.Instance.Data.MultiplayerMatchesWonByGoldenGoal >= 10 ){
			
			AchievementUnlocked();
		}
	}
}
