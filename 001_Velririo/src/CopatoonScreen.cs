using UnityEngine;

/// <summary>
/// Base of the menu screens. Show switches the screen on and plays its call-in; Hide plays its
/// call-out, at whose end the screen makes the call the scene gave the call-out (the credits'
/// RemoveCredits), switches off and tells UIController, which then shows the next screen. A screen
/// without a call-in or call-out changes at once.
/// </summary>
public class CopatoonScreen : MonoBehaviour
{
	public UIController.UIScreen Type;
	public UIController.UIScreen PreviousScreen;
	public UIController.UIScreen NextScreen;

	public UIPlayAnimation CallIn;
	public UIPlayAnimation CallOut;
	private string m_callOutEnd;

	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		if (CallIn != null)
		{
			CallIn.SendMessage("OnClick");
		}
	}

	public virtual void Hide()
	{
		if (CallOut == null)
		{
			CallOutFinished();
			return;
		}
		if (CallOut.callWhenFinished != "CallOutFinished")
		{
			m_callOutEnd = CallOut.callWhenFinished;
		}
		CallOut.eventReceiver = gameObject;
		CallOut.callWhenFinished = "CallOutFinished";
		CallOut.SendMessage("OnClick");
	}

	private void CallOutFinished()
	{
		if (!string.IsNullOrEmpty(m_callOutEnd))
		{
			SendMessage(m_callOutEnd);
		}
		gameObject.SetActive(false);
		UIController.Instance.ScreenCallOutEnded();
	}

	public virtual void ShowPreviousScreen()
	{
		UIController.Instance.ShowScreen(PreviousScreen);
	}

	public virtual void ShowNextScreen()
	{
		UIController.Instance.ShowScreen(NextScreen);
	}

	public virtual void HandleAndroidBackButton()
	{
		ShowPreviousScreen();
	}

	/// <summary>
	/// Hooks for the screens that set themselves up each time they are switched on or off.
	/// </summary>
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
