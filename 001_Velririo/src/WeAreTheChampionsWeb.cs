/*
 * Non-mobile counterpart of the champions achievement, sharing its badge; Start deactivates it
 * when GameFlowController reports a mobile platform.
 */
using UnityEngine;

public class WeAreTheChampionsWeb : AchievementCondition {

	protected void Awake () {

		_achievementID = Achievement.WeAreTheChampionsWeb;
		_achieved      = false;

		_badgeName     = "badge_name_wearethechampions";
		_badgeIcon     = "wearethechampions";

		GameEventController.RegisterForEvent( gameObject, GameEventType.FinishSinglePlayerMode, "AchievementCheck" );
	}

	private void Start(){
		if (GameFlowController.Instance.IsMobile)
			gameObject.SetActive(false);
	}

	protected override void AchievementCheck( object[] p_params ) {

		// Only captains 1, 3, 5 and 7 must be completed here, unlike the mobile check of 1 to 7.
		if(     GameProfileController.Instance.Data.CaptainsCompleted[1]
			 && GameProfileController.Instance.Data.CaptainsCompleted[7]
			 && GameProfileController.Instance.Data.CaptainsCompleted[5]
			 && GameProfileController.Instance.Data.CaptainsCompleted[3] )
			 { AchievementUnlocked(); }
	}
}
