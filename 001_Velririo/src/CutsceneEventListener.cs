using UnityEngine;

// Pipes the goal cutscene's animation event, sent to the cutscene's own object, to the game
// controller, as AnimationEventListener does for the players' clips.
public class CutsceneEventListener : MonoBehaviour {

	public void GoalCutsceneFilledScreen()
	{
		GameController.Instance.GoalCutsceneFilledScreen();
	}
}
