using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Actor)]
public class CustomActionTest : FsmStateAction
{
	// Code that runs on entering the state.
	public override void OnEnter()
	{
	}


	// Code that runs every frame.
	public override void OnUpdate()
	{
	}


	// Code that runs every physics update.
	public override void OnFixedUpdate()
	{
	}

	/// <summary>
	/// Code that runs each frame after the Update calls.
	/// </summary>
	public override void OnLateUpdate()
	{
	}


	// Code that runs when exiting the state.
	public override void OnExit()
	{
	}


	// Code that runs when you press the error check button.
	public override string ErrorCheck()
	{
		// A null result means no error, so this check always passes.
		return null;
	}
}
