/*
 * Runs an exit prompt by sending OnClick to the in and out UIPlayAnimation components.
 * CallOutFinished deactivates the prompt once the out animation ends, and confirming quits to the
 * menu.
 */
using UnityEngine;

public class ExitGameConfirmation : MonoBehaviour
{
	[SerializeField] private UIPlayAnimation m_callIn;
	[SerializeField] private UIPlayAnimation m_callOut;

	public void Show ()
	{
		gameObject.SetActive (true);
		m_callIn.SendMessage("OnClick");
    }
	
	public void Hide ()
	{
		m_callOut.SendMessage ("OnClick");
	}
	
	public void CallOutFinished ()
	{
		gameObject.SetActive (false);
	}

	public void ShowExitConfirmation ()
	{

	}
	
	public void ConfirmHandler ()
	{
		UIController.Instance.QuitToMenu();
	}
	
	public void CancelHandler ()
	{
		Hide ();
	}
}
