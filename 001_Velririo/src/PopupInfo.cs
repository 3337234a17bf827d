/*
 * Plain data holder describing a popup for PopupControl.SetInfo. It carries the texts and the
 * type, and for each button the GameObject and the message name a click should reach. The
 * three-argument constructor routes button one, button two and the close button to the
 * PopupManager singleton. The setters then override single buttons afterwards.
 */
using UnityEngine;

public class PopupInfo
{
    public string Title = "Title";

    public string Message = "Description";

    public bool PlayAnimations = true;

    public PopupManager.PopupType Type;

    public GameObject ButtonOneTarget;
    public GameObject ButtonTwoTarget;
    public GameObject ButtonThreeTarget;
    public GameObject ButtonCloseTarget;
    public string ButtonOneFunctionToInvoke;
    public string ButtonTwoFunctionToInvoke;
    public string ButtonThreeFunctionToInvoke;
    public string ButtonCloseFunctionToInvoke;

    public UITweener[] Tweens;

    /// <summary>
    /// Leaves every button target and function null, so PopupControl falls back to its defaults.
    /// Animations are turned off.
    /// </summary>
    public PopupInfo()
    {
        Title = "Title";
        Message = "Description";
        PlayAnimations = false;
    }

    /// <summary>
    /// Needs PopupManager.Instance to exist, because its gameObject is read here. Button three
    /// stays unset, and PlayAnimations keeps its true default.
    /// </summary>
    public PopupInfo(PopupManager.PopupType p_type, string p_title, string p_message)
    {
        Type = p_type;
        Title = p_title;
        Message = p_message;
        ButtonOneTarget = PopupManager.Instance.gameObject;
        ButtonTwoTarget = PopupManager.Instance.gameObject;
        ButtonCloseTarget = PopupManager.Instance.gameObject;
        ButtonOneFunctionToInvoke = "PopupConfirmed";
        ButtonTwoFunctionToInvoke = "PopupNotConfirmed";
        ButtonCloseFunctionToInvoke = "ClosePopup";
    }

    public void SetTexts(string p_title, string p_message)
    {
        Title = p_title;
        Message = p_message;
    }

    /// <summary>
    /// Replaces both halves of the button's routing together. A null target makes PopupControl fall
    /// back to PopupConfirmed.
    /// </summary>
    public void SetButtonOne(string p_functionToCall, GameObject p_target)
    {
        ButtonOneFunctionToInvoke = p_functionToCall;
        ButtonOneTarget = p_target;
    }

    public void SetButtonTwo(string p_functionToCall, GameObject p_target)
    {
        ButtonTwoFunctionToInvoke = p_functionToCall;
        ButtonTwoTarget = p_target;
    }

    public void SetButtonClose(string p_functionToCall, GameObject p_target)
    {
        ButtonCloseFunctionToInvoke = p_functionToCall;
        ButtonCloseTarget = p_target;
    }
}
