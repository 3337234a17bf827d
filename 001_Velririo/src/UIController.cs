/*
 * Central registry and switcher for the NGUI screens. Awake finds every CopatoonScreen under
 * NGUIRoot, inactive ones included, maps each to a UIScreen by its exact runtime type, and stores
 * it in m_sceneScreens. Start then keeps a single visible screen as the current one. ShowScreen
 * hides the current screen and activates the next, while ScreenCallOutEnded calls Show on it, so
 * the two are used in that order. GetScreenType also caches the popup screen that ShowPopUp relies
 * on, and Update passes the Android back key to the current screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIController : MonoBehaviour
{
    public enum UIScreen
    {
        None,
        Splash,
        MainMenu,
        CountrySelection,
        TeamSelection,
        Matchmaking,
        EndGame,
        EndGameVictory,
        EndGameDefeat,
        CupMatchmaking,
        PopUp,
        Settings,
        Ranking,
        CupVictory,
        AgeConfirmation,
        CNMenu,
        Help,
        Credits
    }

    public enum PopUpType
    {
        None,
        Confirmation,
        Warning
    }

    /// <summary>
    /// Toggled by ShowWaitingOpponent and HideWaitingOpponent. Both calls do nothing when it is
    /// unassigned.
    /// </summary>
    public GameObject WaitingMessage;

    /// <summary>
    /// Per-team widgets, used by both the HUD and the victory screen.
    /// </summary>
    [Serializable]
    public class TeamUIElements
    {
        public UILabel ScoreLabel;
        public UISprite Crest;
        public UILabel TeamNameLabel;
        public FlagTintComponent Flag;
    }

    /// <summary>
    /// The screen last passed to ShowScreen, or the one Start kept visible.
    /// </summary>
    CopatoonScreen m_currentScreen;
    Dictionary<UIScreen, CopatoonScreen> m_sceneScreens;
    /// <summary>
    /// Set as a side effect of GetScreenType. It stays null if the scene has no
    /// PopUpScreenController.
    /// </summary>
    PopUpScreenController m_popup;
    
    public UIRoot NGUIRoot;
    public static UIController Instance;
    public void Awake()
    {
        bool isMobile = true;
        // The first instance wins. A later one still registers its own screens but cannot be
        // reached through Instance.
        if (Instance == null)
        {
            Instance = this;
        }

        m_sceneScreens = new Dictionary<UIScreen, CopatoonScreen>();

        // Passing true includes inactive children, so hidden screens are registered too.
        foreach (CopatoonScreen script in NGUIRoot.gameObject.GetComponentsInChildren<CopatoonScreen>(true))
        {
            UIScreen screenType = GetScreenType(script);
            script.Type = screenType;
            
            
            // Only one MainMenu may be registered, because Dictionary.Add throws on a duplicate
            // key. The other title screen is therefore destroyed by GameObject name:
            // "title_mobile" is kept when isMobile is true, and any other name when it is false.
            if (screenType == UIScreen.MainMenu)
            {
                if (isMobile)
                {
                    if (script.gameObject.name != "title_mobile")
                    {
                        Debug.Log("Platform is mobile. Destroying web title screen.");
                        Destroy(script.gameObject);
                    }
                    else
                    {
                        Debug.Log("Attempting to add screentype " + screenType.ToString());
                        m_sceneScreens.Add(screenType, script);
                    }
                }
                else
                {
                    if (script.gameObject.name == "title_mobile")
                    {
                        Debug.Log("Platform is web. Destroying mobile title screen.");
                        Destroy(script.gameObject);
                    }
                    else
                    {
                        Debug.Log("Attempting to add screentype " + screenType.ToString());
                        m_sceneScreens.Add(screenType, script);
                    }
                }
                
            }
            else
            {
                // Every other type is added as it is. Unrecognised types map to None, so a second
                // unrecognised screen, or two screens of one type, would make Add throw.
                Debug.Log("Attempting to add screentype " + screenType.ToString());
                m_sceneScreens.Add(screenType, script);
            }
                
        }
    }

    public void Start()
    {
        foreach (CopatoonScreen screen in m_sceneScreens.Values)
        {
            // The first visible screen in the dictionary's enumeration becomes current, and every
            // other visible screen is hidden.
            if (screen.IsVisible)
            {
                if (m_currentScreen == null)
                {
                    m_currentScreen = screen;
                }
                else
                {
                    screen.Hide();
                }
            }
        }            
    }

    /// <summary>
    /// Uses exact type equality, so a subclass of a listed controller maps to None.
    /// </summary>
    public UIScreen GetScreenType(CopatoonScreen p_screen)
    {
        if (p_screen.GetType().Equals(typeof(MenuScreenController)))
        {
            return UIScreen.MainMenu;
        }
        if (p_screen.GetType().Equals(typeof(MatchmakingScreenController)))
        {
            return UIScreen.Matchmaking;
        }
        if (p_screen.GetType().Equals(typeof(EndGameScreenController)))
        {
            return UIScreen.EndGame;
        }
        if (p_screen.GetType().Equals(typeof(VictoryScreenController)))
        {
            return UIScreen.EndGameVictory;
        }
        if (p_screen.GetType().Equals(typeof(DefeatScreenController)))
        {
            return UIScreen.EndGameDefeat;
        }
        if (p_screen.GetType().Equals(typeof(TeamSelectionScreenController)))
        {
            return UIScreen.TeamSelection;
        }
        if (p_screen.GetType().Equals(typeof(CountrySelectionScreenController)))
        {
            return UIScreen.CountrySelection;
        }
        if (p_screen.GetType().Equals(typeof(CupMatchScreenController)))
        {
            return UIScreen.CupMatchmaking;
        }
        if (p_screen.GetType().Equals(typeof(PopUpScreenController)))
        {
            // ShowPopUp depends on this cached reference.
            m_popup = (PopUpScreenController)p_screen;
            return UIScreen.PopUp;
        }
        if (p_screen.GetType().Equals(typeof(SettingsScreenController)))
        {
            return UIScreen.Settings;
        }   
        if (p_screen.GetType().Equals(typeof(RankingScreenController)))
        {
            return UIScreen.Ranking;
        }
        if (p_screen.GetType().Equals(typeof(CupVictoryScreenController)))
        {
            return UIScreen.CupVictory;
        }
        if (p_screen.GetType().Equals(typeof(MultiplayerAgeScreenController)))
        {
            return UIScreen.AgeConfirmation;
        }
        if (p_screen.GetType().Equals(typeof(CNScreenController)))
        {
            return UIScreen.CNMenu;
        }
        if (p_screen.GetType().Equals(typeof(CreditsController)))
        {
            return UIScreen.Credits;
        }
        if (p_screen.GetType().Equals(typeof(HelpScreenController)))
        {
            return UIScreen.Help;
        }
        return UIScreen.None;
    }
    
    public bool IsInGame()
    {
        return GameFlowController.Instance.InGame;
    }

    /// <summary>
    /// Returns null, with a log line, for a type that is not registered in this scene.
    /// </summary>
    public CopatoonScreen GetScreen(UIScreen p_screen)
    {
        if (m_sceneScreens.ContainsKey(p_screen))
        {
            return m_sceneScreens[p_screen];
        }
        Debug.Log("[UIController.GetScreen] Screen not present!");
        return null;
    }

    public bool SceneHasScreen(UIScreen p_screen)
    {
        return m_sceneScreens.ContainsKey(p_screen);
    }

    public void ShowScreen(UIScreen p_screen)
    {
        Debug.Log("Attempting to show screen " + p_screen.ToString());
        if (p_screen == UIScreen.None)
        {
            return;
        }
        // A current screen of type None is left as it is.
        if (m_currentScreen != null)
        {
            if (m_currentScreen.Type != UIScreen.None)
            {
                m_currentScreen.Hide();
            }
        }
        // The indexer throws KeyNotFoundException for an unregistered screen, so check
        // SceneHasScreen first where that can happen. Only the GameObject is activated here; Show
        // runs later, in ScreenCallOutEnded.
        m_currentScreen = m_sceneScreens[p_screen];
        if (!m_currentScreen.gameObject.activeSelf)
        {
            m_currentScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows whatever ShowScreen made current, so it reaches the new screen only if ShowScreen ran
    /// first.
    /// </summary>
    public void ScreenCallOutEnded()
    {
        m_currentScreen.Show();
    }

    public void HideScreen(UIScreen p_screen)
    {
        if (p_screen == UIScreen.None)
        {
            return;
        }
        // Same indexer rule as ShowScreen: it throws for an unregistered screen.
        m_sceneScreens[p_screen].Hide();
    }

    public void HideCurrentScreen()
    {
        // Expects a current screen. Screens of type None are never hidden through this call.
        if (m_currentScreen.Type == UIScreen.None)
        {
            return;
        }
        m_currentScreen.Hide();
    }

    public void HideAllScreens()
    {
        // Hides each visible screen but leaves m_currentScreen pointing at the last one shown.
        foreach (CopatoonScreen screen in m_sceneScreens.Values)
        {
            if (screen.IsVisible)
            {
                screen.Hide();
            }
        }
    }
    
    #region TestingReceivers
    public void QuitToMenu()
    {
        // Passes the call on to GameFlowController. WebOptionsComponent.HandleExit reaches the
        // menu through here.
        GameFlowController.Instance.QuitToMenu();
    }
    public void NextMatch()
    {
        GameFlowController.Instance.StartMatch();
    }
    #endregion
    
    public void ShowPopUp(PopUpType p_type, CopatoonScreen p_callerScreen, UIScreen p_next, UIScreen p_back, string p_message, string p_cancelMsg = "btn_cancel",string p_confirmMsg = "btn_confirm")
    {
        // Fills the cached popup screen, then switches to it. The label keys default to
        // "btn_cancel" and "btn_confirm" and are passed on unchanged.
        m_popup.SetPopupInfo(p_type, p_callerScreen, p_next, p_back, p_message, p_cancelMsg, p_confirmMsg);
        ShowScreen(UIScreen.PopUp);
    }

    public void ShowWaitingOpponent()
    {
        if (WaitingMessage != null)
        {
            WaitingMessage.SetActive(true);
        }
    }

    public void HideWaitingOpponent()
    {
        if (WaitingMessage != null)
        {
            WaitingMessage.SetActive(false);
        }
    }
    
    void Update()
    {
        // Android reports its back key as KeyCode.Escape. The current screen decides how to
        // respond.
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            m_currentScreen.HandleAndroidBackButton();
        }
    }
}
