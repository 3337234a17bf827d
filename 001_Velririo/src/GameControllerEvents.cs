/*
 * Names game-flow events: pause, input, goals, camera and match endings.
 */
using UnityEngine;

public enum GameControllerEvents
{
	None = 0,
	
	GamePaused,
	GameUnpaused,
	InputReceived,
	
	GoalScored,
	GoldenGoalScored,
	CameraAnimationFinished,
	
	Disconnect,
	GameEnded,
	GameEndedWithDefeat,
	GameEndedWithVictory,
	GameTimeEnded,
	GameTimeEndedWithDraw
	
}
