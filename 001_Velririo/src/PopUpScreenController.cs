using UnityEngine;

/// <summary>
/// The pop-up screen: a message with a confirm and a cancel button, whose labels come from
/// localization keys. Confirm goes to the next screen, cancel to the back one; a screen that is not in
/// this scene (the main menu during a match) is reached by quitting to the menu.
/// </summary>
public class PopUpScreenController : CopatoonScreen
{
	public UILabel MessageLabel;
	public UILabel ConfirmLabel;
	public UILabel CancelLabel;

	private UIController.UIScreen m_next;
	private UIController.UIScreen m_back;

	public void SetPopupInfo(UIController.PopUpType p_type, CopatoonScreen p_callerScreen, UIController.UIScreen p_next, UIController.UIScreen p_back, string p_message, string p_cancelMsg, string p_confirmMsg)
	{
		m_next = p_next;
		m_back = p_back;
		MessageLabel.text = p_message;
		ConfirmLabel.text = Localization.Get(p_confirmMsg);
		CancelLabel.text = Localization.Get(p_cancelMsg);
	}

	public void HandleConfirmButton()
	{
		GoTo(m_next);
	}

	public void HandleCancelButton()
	{
		GoTo(m_back);
	}

	public override void HandleAndroidBackButton()
	{
		HandleCancelButton();
	}

	private void GoTo(UIController.UIScreen p_screen)
	{
		if (UIController.Instance.SceneHasScreen(p_screen))
		{
			UIController.Instance.ShowScreen(p_screen);
		}
		else
		{
			UIController.Instance.QuitToMenu();
		}
	}
}
