using UnityEngine;
using AnimationOrTween;
using Velririo.Prototype;

/// <summary>
/// GameEventCount must stay last so it equals the number of event types.
/// </summary>
public enum GameEventType
{
    None = 0,

    MatchStarted,
    MatchFinished,
    MatchWon,
    MatchLost,
    GoalScored,
    TackleOponent,
    PerfectMatchWon,
    FinishSinglePlayerMode,

    AchievementUnlocked,
    
    /* ---- ADICIONE OU REMOVA EVENTOS AQUI ---- */

    /* ---------------- ADD|REMOVE -------------- */
    All,
    GameEventCount
}

public enum FieldColliderChoice
{
	None = 0,
	
	Field,
	LefftGoalArea,
	RightGoalArea,
	LeftPenaltyArea,
	RightPenaltyArea,
	LeftGoal,
	RightGoal,
}

public enum TeamPlayerEvent
{
	None = 0,
	
	KickPress,
	KickRelease,
	MovePress,
	MoveRelease,
	PassPress,
	ReceiveTackle,
	TacklePress,
}
