/*
 * In-match HUD. It shows both teams' crests and flags once at start, then polls GameController
 * every frame for the two scores and the clock. Score labels and the blue, green or red
 * backgrounds change only when a polled score differs from the cached m_leftScore or m_rightScore.
 * When the clock runs out, the time turns GoldenGoalColor and, on a tie, MessageBoard appears.
 * Show and Hide toggle the menu chosen by m_isMobile, the indicator arrow and the HUD itself,
 * optionally through the CallIn and CallOut objects.
 */
using UnityEngine;

public class UIHUDController : MonoBehaviour
{
    public UILabel LeftScoreLabel;
    public UILabel RightScoreLabel;
    public UILabel ClockTime;
    public Color GoldenGoalColor;
    public UISprite LeftScoreBG;
    public UISprite RightScoreBG;
    public GameObject MessageBoard;
    public GameObject CallIn;
    public GameObject CallOut;
    public GameObject MenuWeb;
    public GameObject MenuMobile;
    public GameObject IndicatorArrow;

    public UIController.TeamUIElements LeftTeamElements;
    public UIController.TeamUIElements RightTeamElements;

    /// <summary>
    /// Both start at 0, so the labels keep their scene text until a score differs from 0.
    /// </summary>
    int m_leftScore;
    int m_rightScore;

    bool m_isMobile;

    void Start()
    {
        SetupMenu();

        FillElements();
    }

    /// <summary>
    /// Activates the mobile menu, hides the web one, and records that choice for ShowMenus.
    /// </summary>
    void SetupMenu()
    {
        MenuWeb.SetActive(false);
        MenuMobile.SetActive(true);
        m_isMobile = true;
    }

    void FillElements()
    {
        // Both crests are required. Without either one the whole fill is skipped, flags included.
        if (LeftTeamElements.Crest == null || RightTeamElements.Crest == null)
        {
            return;
        }
        if (GameFlowController.Instance != null)
        {
            //Is the player left team?
            GameFlowController.TeamMatchInfo leftTeam = new GameFlowController.TeamMatchInfo(
                GameMapper.TeamName.None,
                GameMapper.CountryName.None,
                GameMapper.CharacterName.None
            );
            GameFlowController.TeamMatchInfo rightTeam = new GameFlowController.TeamMatchInfo(
                    GameMapper.TeamName.None,
                    GameMapper.CountryName.None,
                    GameMapper.CharacterName.None
            );
            // The placeholders start as None and receive only captain and country, taken from the
            // player or the opponent depending on which side the player occupies.
            if (GameFlowController.Instance.PlayerIsLeftTeam)
            {
                leftTeam.Captain = GameFlowController.Instance.PlayerTeam.Captain;
                leftTeam.Country = GameFlowController.Instance.PlayerTeam.Country;
                rightTeam.Captain = GameFlowController.Instance.OpponentTeam.Captain;
                rightTeam.Country = GameFlowController.Instance.OpponentTeam.Country;
            }
            else
            {
                rightTeam.Captain = GameFlowController.Instance.PlayerTeam.Captain;
                rightTeam.Country = GameFlowController.Instance.PlayerTeam.Country;
                leftTeam.Captain = GameFlowController.Instance.OpponentTeam.Captain;
                leftTeam.Country = GameFlowController.Instance.OpponentTeam.Country;
            }
                
            // A flag is hidden in single player and whenever that side's country is None.
            // Otherwise FlagTintComponent receives the country.
            if (leftTeam.Country == GameMapper.CountryName.None || GameFlowController.Instance.IsSinglePlayer)
            {
                LeftTeamElements.Flag.gameObject.SetActive(false);
            }
            else
            {
                LeftTeamElements.Flag.SetCountry(leftTeam.Country);
            }
            if (rightTeam.Country == GameMapper.CountryName.None || GameFlowController.Instance.IsSinglePlayer)
            {
                RightTeamElements.Flag.gameObject.SetActive(false);
            }
            else
            {
                RightTeamElements.Flag.SetCountry(rightTeam.Country);
            }
            // The sprite name is the captain's enum name in lower case. MakePixelPerfect then
            // resizes the sprite to its source size.
            LeftTeamElements.Crest.spriteName = leftTeam.Captain.ToString().ToLower();
            LeftTeamElements.Crest.MakePixelPerfect();
            RightTeamElements.Crest.spriteName = rightTeam.Captain.ToString().ToLower();
            RightTeamElements.Crest.MakePixelPerfect();
        }
    }


    void ShowMenus(bool p_show)
    {
        if (m_isMobile)
        {
            MenuMobile.SetActive(p_show);
        }
        else
        {
            MenuWeb.SetActive(p_show);
        }
    }

    public void Show(bool p_playAnim = false)
    {
        ShowMenus(true);
        if (IndicatorArrow != null)
        {
            if (!IndicatorArrow.activeSelf)
            {
                IndicatorArrow.SetActive(true);
            }
        }
        // With p_playAnim the HUD is activated and CallIn receives OnClick. SendMessage without
        // options expects a receiver there. Otherwise the object is only activated if it is
        // inactive.
        if (p_playAnim)
        {
            gameObject.SetActive(true);
            CallIn.SendMessage("OnClick");
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

    }

    public void Hide(bool p_playAnim = false)
    {
        ShowMenus(false);
        // MessageBoard is hidden so that it does not reappear along with the HUD.
        if (MessageBoard.activeSelf)
        {
            MessageBoard.SetActive(false);
        }
        if (IndicatorArrow != null)
        {
            if (IndicatorArrow.activeSelf)
            {
                IndicatorArrow.SetActive(false);
            }
        }
        // The animated path leaves this GameObject active. CallOut is sent OnClick and no receiver
        // is required.
        if (p_playAnim)
        {
            CallOut.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Both scores are polled every frame; true selects the left side.
        int leftScore = GameController.Instance.GetScore(true);
        if (leftScore != m_leftScore)
        {
            m_leftScore = leftScore;
            LeftScoreLabel.text = m_leftScore.ToString();
            UpdateScoreboardTints();
        }
        int rightScore = GameController.Instance.GetScore(false);
        if (rightScore != m_rightScore)
        {
            m_rightScore = rightScore;
            RightScoreLabel.text = m_rightScore.ToString();
            UpdateScoreboardTints();
        }
        Clock gameClock = GameController.Instance.GameClock;
        // Once time is up this runs every frame. The clock stays GoldenGoalColor, and MessageBoard
        // is shown again while the scores are level.
        if (gameClock.TimesUp())
        {
            ClockTime.color = GoldenGoalColor;
            if (m_leftScore == m_rightScore)
            {
                MessageBoard.SetActive(true);
            }
        }
        ClockTime.text = gameClock.GetFormatedTime();
    }

    /// <summary>
    /// On a tie both backgrounds are blue. Otherwise the leader is green and the other side red;
    /// for example, 2–1 gives left green and right red.
    /// </summary>
    void UpdateScoreboardTints()
    {
        if (m_leftScore == m_rightScore)
        {
            LeftScoreBG.spriteName = "score_blue";
            RightScoreBG.spriteName = "score_blue";
        }
        else if (m_leftScore > m_rightScore)
        {
            LeftScoreBG.spriteName = "score_green";
            RightScoreBG.spriteName = "score_red";
        }
        else
        {
            LeftScoreBG.spriteName = "score_red";
            RightScoreBG.spriteName = "score_green";
        }
    }
}
