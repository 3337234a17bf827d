/*
 * Base component for one achievement. Subclasses set the ID, badge name and icon, then call
 * AchievementUnlocked when their own check passes. Unlocking marks the condition achieved, fires
 * the AchievementUnlocked game event with this component as its only parameter, and deactivates
 * the GameObject. A static switch maps some achievements to numeric tracking IDs.
 */
using UnityEngine;

public abstract class AchievementCondition : MonoBehaviour
{
	public Achievement AchievementID
	{
		get
		{
			return _achievementID;
		}
	}

	public bool Achieved
	{
		get
		{
			return _achieved;
		}
	}
	
	public string BadgeName
	{
		get
		{
			return _badgeName;
		}
	}
	
	public string BadgeIcon
	{
		get
		{
			return _badgeIcon;
		}
	}

	protected Achievement _achievementID;
	protected bool _achieved;
	protected string _badgeName;
	protected string _badgeIcon;
	
	[ContextMenu("Unlock Achievement")]
	protected void AchievementUnlocked()
	{
		_achieved = true;
		
		GameEventController.FireEvent(GameEventType.AchievementUnlocked, new object[]{this});
		
		gameObject.SetActive(false);
	}
	
	public void DebugAchievementUnlocked()
	{
		// Fires the same event as AchievementUnlocked but leaves _achieved false and the
		// GameObject active.
		GameEventController.FireEvent(GameEventType.AchievementUnlocked, new object[]{this});
	}
	
	// this is hardcoded for now, only as big at the achievements for CNGameTracking go, if this becomes dynamic this will need to be updated
	public static int AchievementIDToCNID(Achievement p_achiev)
	{
		switch(p_achiev)
		{
		case Achievement.IAmNumberOne:
			return 200;
			
		case Achievement.WeAreTheChampionsWeb:
			return 201;
			
		case Achievement.HatTricker:
			return 202;
			
		case Achievement.StarvingForGoals:
			return 203;
			
		case Achievement.CopatoonLegend:
			return 204;
			
		case Achievement.TheBallIsMine:
			return 205;
			
		default:
			// Any achievement not listed maps to 0.
			return 0;
		}
	}
	
	protected abstract void AchievementCheck(object[] p_params);
}
