/*
 * Unlocks WeAreTheChampionsMobile after FinishSinglePlayerMode when the captains at indices 1 to 7
 * are all completed; the object stays active only on mobile.
 */
using UnityEngine;

public class WeAreTheChampionsMobile : AchievementCondition {
	
	protected void Awake () {
		
		_achievementID = Achievement.WeAreTheChampionsMobile;
		_achieved      = false;
		
		_badgeName     = "badge_name_wearethechampions";
		_badgeIcon     = "wearethechampions";
		
		GameEventController.RegisterForEvent( gameObject, GameEventType.FinishSinglePlayerMode, "AchievementCheck" );
	}
	
	private void Start(){
		if (!GameFlowController.Instance.IsMobile)
			gameObject.SetActive(false);
	}

	protected override void AchievementCheck( object[] p_params ) {
		
		bool completed = true;
		
		// Index 0 is skipped; any false entry from 1 to 7 leaves completed false.
		for( int i = 1; i < 8; i++ ){
			
			completed &= GameProfileController.Instance.Data.CaptainsCompleted[i];
		}
		
		if( completed ){ 
			
			AchievementUnlocked(); 
		}
	}
}
