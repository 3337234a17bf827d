/*
 * Drives one popup's labels, tweens and up to four buttons. SetInfo copies a PopupInfo onto the
 * labels and wires each assigned button's UIButtonMessage, adding that component when the button
 * lacks it. A click then sends the named message to the chosen target. Buttons one and two, and
 * the close button, fall back to default handlers when no target or function name is given; button
 * three has no fallback. ClosePopup hands the closing itself to PopupManager.
 */
using UnityEngine;

public class PopupControl : MonoBehaviour
{
    public string Title = "Title";

    public string Message = "Description";

    public bool PlayAnimations = true;

    public PopupManager.PopupType Type;

    public UILabel TitleLabel;

    public UILabel MessageLabel;

    public GameObject CloseButton;
    public GameObject Button1;
    public GameObject Button2;
    public GameObject Button3;

    public UITweener[] Tweens;

    /// <summary>
    /// Only sets the fields. The labels are not touched until SetTexts or SetInfo runs.
    /// </summary>
    public PopupControl(string p_title, string p_message)
    {
        Title = p_title;
        Message = p_message;
    }

    /// <summary>
    /// Updates the stored fields first, then the labels that are assigned. Missing labels are
    /// skipped.
    /// </summary>
    public void SetTexts(string p_title, string p_message)
    {
        Title = p_title;
        Message = p_message;
        if (TitleLabel)
        {
            TitleLabel.text = Title;
        }
        if (MessageLabel)
        {
            MessageLabel.text = Message;
        }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Plays every tween forward, or in reverse when p_playForward is false.
    /// </summary>
    public void PlayTweens(bool p_playForward = true)
    {
        foreach (UITweener tween in Tweens)
        {
            tween.Play(p_playForward);
        }
    }

    /// <summary>
    /// Writes the labels straight from popupInfo and leaves the Title and Message fields unchanged.
    /// </summary>
    public void SetInfo(PopupInfo popupInfo)
    {
        if (TitleLabel)
        {
            TitleLabel.text = popupInfo.Title;
        }
        if (MessageLabel)
        {
            MessageLabel.text = popupInfo.Message;
        }

        if (CloseButton != null)
        {
            // A null or empty close function makes the close button fall back to this popup's own
            // ClosePopup.
            if (string.IsNullOrEmpty(popupInfo.ButtonCloseFunctionToInvoke))
            {
                SetCloseButton(null, null);
            }
            else
            {
                SetCloseButton(popupInfo.ButtonCloseFunctionToInvoke, popupInfo.ButtonCloseTarget);
            }
        }

        SetButtonOne(popupInfo.ButtonOneFunctionToInvoke, popupInfo.ButtonOneTarget);
        SetButtonTwo(popupInfo.ButtonTwoFunctionToInvoke, popupInfo.ButtonTwoTarget);
        SetButtonThree(popupInfo.ButtonThreeFunctionToInvoke, popupInfo.ButtonThreeTarget);

        // An alert with a target for the first button only moves Button1 to x = 0. The
        // three-argument PopupInfo constructor sets ButtonTwoTarget, so for those infos this
        // applies only after ButtonTwoTarget has been cleared.
        if (popupInfo.Type == PopupManager.PopupType.ALERT && popupInfo.ButtonOneTarget != null && popupInfo.ButtonTwoTarget == null)
        {
            var position = Button1.transform.localPosition;
            position.x = 0;
            Button1.transform.localPosition = position;
        }
    }

    public void SetCloseButton(string p_functionName = null, GameObject p_target = null)
    {
        if (CloseButton != null)
        {
            var script = CloseButton.GetComponent<UIButtonMessage>();
            if (script == null)
            {
                script = CloseButton.AddComponent<UIButtonMessage>();
            }
            // Here the check is on the function name. Buttons one and two, by contrast, fall back
            // when the target is missing.
            if (string.IsNullOrEmpty(p_functionName))
            {
                SetButton(script, "ClosePopup", this.gameObject);
            }
            else
            {
                SetButton(script, p_functionName, p_target);
            }
        }
    }

    public void SetButtonOne(string p_functionName = null, GameObject p_target = null)
    {
        if (Button1)
        {
            var script = Button1.transform.GetComponent<UIButtonMessage>();
            if (script == null)
            {
                script = Button1.AddComponent<UIButtonMessage>();
            }
            // With a target, the given function name is used as it stands, even when null. Without
            // one, clicks go to PopupConfirmed on PopupManager's object.
            if (p_target)
            {
                SetButton(script, p_functionName, p_target);
            }
            else
            {
                SetButton(script, "PopupConfirmed", PopupManager.Instance.gameObject);
            }
        }
    }

    public void SetButtonTwo(string p_functionName = null, GameObject p_target = null)
    {
        if (Button2)
        {
            var script = Button2.transform.GetComponent<UIButtonMessage>();
            if (script == null)
            {
                script = Button2.AddComponent<UIButtonMessage>();
            }
            // Same rule as button one, except that the fallback message is PopupNotConfirmed.
            if (p_target)
            {
                SetButton(script, p_functionName, p_target);
            }
            else
            {
                SetButton(script, "PopupNotConfirmed", PopupManager.Instance.gameObject);
            }
        }
    }

    public void SetButtonThree(string p_functionName, GameObject p_target = null)
    {
        if (Button3)
        {
            var script = Button3.transform.GetComponent<UIButtonMessage>();
            if (script == null)
            {
                script = Button3.AddComponent<UIButtonMessage>();
            }
            // There is no fallback here. A null target leaves the button's earlier function and
            // target in place, because SetButton ignores it.
            SetButton(script, p_functionName, p_target);
        }
    }

    void SetButton(UIButtonMessage p_button, string p_functionInvoked, GameObject p_target)
    {
        // Both checks must pass. Otherwise the button keeps whatever it was wired to before.
        if (p_target != null && p_button != null)
        {
            p_button.functionName = p_functionInvoked;
            p_button.target = p_target;
        }
    }

    public void ClosePopup()
    {
        // Closing is delegated to the PopupManager singleton; this component does not hide itself.
        PopupManager.Instance.ClosePopup();
    }
}
