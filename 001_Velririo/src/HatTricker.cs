/*
 * In single-player games, counts goals scored by a captain within one match and unlocks HatTricker
 * at three. Each MatchFinished event resets the count.
 */
using UnityEngine;

public class HatTricker : AchievementCondition
{
	int m_numGoalsScoredWithCaptain;
	
	protected void Awake()
	{
		_achievementID = Achievement.HatTricker;
		_achieved = false;
		_badgeName = "badge_name_hattricker";
		_badgeIcon = "hattricker";
		m_numGoalsScoredWithCaptain = 0;
		GameEventController.RegisterForEvent(gameObject, GameEventType.GoalScored, "AchievementCheck");
		GameEventController.RegisterForEvent(gameObject, GameEventType.MatchFinished, "MatchFinished");
	}
	
	private void MatchFinished(object[] p_params)
	{
		//resets the captain's goal count for each match
		m_numGoalsScoredWithCaptain = 0;
	}

	protected override void AchievementCheck(object[] p_params)
	{
		if(!GameController.Instance.IsSinglePlayer)
		{
			return;
		}
		
		// The first event parameter is the scoring TeamPlayer. In multiplayer the method returns
		// before reading it.
		TeamPlayer scorer = (TeamPlayer)p_params[0];
		if(scorer != null)
		{
			if(scorer.IsCaptain)
			{
				m_numGoalsScoredWithCaptain += 1;
			}
		
			if(m_numGoalsScoredWithCaptain >= 3)
			{
				AchievementUnlocked();
			}
		}
	}
}
