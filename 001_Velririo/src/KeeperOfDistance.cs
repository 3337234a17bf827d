/*
 * Unlocks KeeperOfDistance on every PerfectMatchWon event with no further check; Start deactivates
 * the object when GameFlowController reports a non-mobile platform.
 */
using UnityEngine;

public class KeeperOfDistance : AchievementCondition {

	protected void Awake () {

		_achievementID = Achievement.KeeperOfDistance;
		_achieved      = false;

		_badgeName     = "badge_name_keeperofdistance";
		_badgeIcon     = "keeperofdistance";

		GameEventController.RegisterForEvent( gameObject, GameEventType.PerfectMatchWon, "AchievementCheck" );
	}

	private void Start(){
		if (!GameFlowController.Instance.IsMobile)
			gameObject.SetActive(false);
	}
	
	protected override void AchievementCheck( object[] p_params ) {

		AchievementUnlocked();
	}
}
