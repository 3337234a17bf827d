/*
 * In-match option buttons: fullscreen, mute, exit with confirmation, and pause. Pausing works only
 * outside multiplayer; it sets Time.timeScale to 0, shows the instructions and sends GamePaused to
 * GameController, and resuming reverses each step. On Android, both the back key and sending the
 * app to the background press PauseButton through SendMessage.
 */
using UnityEngine;

public class WebOptionsComponent : MonoBehaviour
{
    public GameObject PauseButton;
    public ExitGameConfirmation ExitConfirmation;
    bool m_paused = false;
    [SerializeField]
    InstructionsController m_instructions;
    [SerializeField]
    UISprite m_icon;

    bool m_isMobile;

    
    void Awake()
    {
        m_isMobile = true;
    }

    public void HandleFullscreen()
    {
        // Requests the current monitor resolution in fullscreen, then flips Screen.fullScreen.
        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        Screen.fullScreen = !Screen.fullScreen;
    }

    public void HandleRequestExit()
    {
        if (ExitConfirmation != null)
        {
            ExitConfirmation.Show();
        }
    }

    public void HandleDenyExit()
    {
        ExitConfirmation.gameObject.SetActive(false);
    }

    public void HandleExit()
    {
        // Time.timeScale is restored before leaving; otherwise a scale of 0 would carry over into
        // the menu.
        if (m_paused)
        {
            m_paused = false;
            Time.timeScale = 1;
        }
        UIController.Instance.QuitToMenu();
    }

    public void HandleMute()
    {
        if (GameFlowController.Instance != null)
        {
            GameFlowController.Instance.ToggleInGameMute();
        }
    }

    
    public void HandlePause()
    {
        // Multiplayer ignores pause. With no GameFlowController the toggle still runs.
        if (GameFlowController.Instance != null && !GameFlowController.Instance.IsSinglePlayer)
        {
            return;
        }
        if (!m_paused)
        {
            Time.timeScale = 0;
            m_paused = true;
            m_icon.spriteName = "icon_play";
            m_instructions.Show();
            GameController.Instance.SendFSMEvent(GameControllerEvents.GamePaused);
        }
        else
        {
            // Resuming also closes any open exit confirmation.
            ExitConfirmation.gameObject.SetActive(false);
            Time.timeScale = 1;
            m_paused = false;
            m_icon.spriteName = "icon_pause";
            m_instructions.Hide();
            GameController.Instance.SendFSMEvent(GameControllerEvents.GameUnpaused);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Acts only when the app is being paused and the match is not already paused, so returning
        // to the app never unpauses the match.
        if (m_paused || !pauseStatus) return;

        if (GameFlowController.Instance != null && GameFlowController.Instance.IsSinglePlayer)
        {
            AndroidPause();
        }
    }

    void AndroidPause()
    {
        if (PauseButton == null)
        {
            return;
        }
        // Goes through the button's own OnClick handling instead of calling HandlePause directly.
        PauseButton.SendMessage("OnClick");
    }

    void Update()
    {
        if ((Application.platform == RuntimePlatform.Android) && Input.GetKeyDown(KeyCode.Escape))
        {
            AndroidPause();
        }
    }
}
