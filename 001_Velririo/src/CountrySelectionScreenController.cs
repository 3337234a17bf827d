/*
 * Builds a paged country picker. InitializeCountryButtons spreads every country except None over
 * pages, clones the cluster template once for each extra page, and gives countries to the
 * CountryButton children in order. Paging tweens ScrollingPanel to a stored position for each
 * page, either from the arrow buttons or from a horizontal drag read in Update, and VerifyArrows
 * hides the arrow at either end. Picking a country stores it on the player team and moves on to
 * the next screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class CountrySelectionScreenController : CopatoonScreen
{
    public Transform ScrollingPanel;
    public Transform CountryClusterTemplate;
    public int CountriesPerScreen;
    public float CountryScreenOffset;
    public float PanDuration;
    public UITweener.Method TweenMethod;
    public GameObject LeftArrow;
    public GameObject RightArrow;

    private bool m_initialized = false;
    private List<CountryButton> m_countryButtons;
    private int m_currentScreen = 0;
    private int m_screenQtty;
    private List<Vector3> m_screenPositions;

    private float m_lastFingerX = 0;
    private bool m_touching = false;

    /// <summary>
    /// Compared with mouse x in screen pixels, so 0.2 means almost any horizontal movement while
    /// the button is held counts as a swipe.
    /// </summary>
    public float SlideThresh = .2f;

    void Start ()
    {
        InitializeCountryButtons();
        VerifyArrows();
    }

    public void CountryClicked (GameMapper.CountryName p_country)
    {
        GameFlowController.Instance.PlayerTeam.Country = p_country;
        // The panel is tweened back to page 0, so the screen opens there next time.
        m_currentScreen = 0;
        DoTween();
        ShowNextScreen ();
    }

    public void HandleBackButton ()
    {
        ShowPreviousScreen ();
    }

    public void NextCountryScreen ()
    {
        // Pages run from 0 to m_screenQtty - 1; with 3 pages, a call on page 2 does nothing.
        if (m_currentScreen + 1 < m_screenQtty)
        {
            ++m_currentScreen;
            DoTween();
        }
    }

    public void PreviousCountryScreen ()
    {
        if (m_currentScreen != 0)
        {
            --m_currentScreen;
            DoTween();
        }
    }

    private void DoTween()
    {
        // Page i targets (-i * CountryScreenOffset, 0, 0), which slides the panel left so that
        // page i's cluster sits where the template sits.
        Vector3 desitinationPosition = m_screenPositions[m_currentScreen];

        TweenPosition tween = UITweener.Begin<TweenPosition>(ScrollingPanel.gameObject, PanDuration);
        // Starting from the current local position means a swipe during a pan continues from
        // wherever the panel is.
        tween.from = ScrollingPanel.localPosition;
        tween.to = desitinationPosition;
        tween.method = TweenMethod;

        VerifyArrows();
    }

    private void VerifyArrows()
    {
        // With a single page, both arrows are hidden.
        RightArrow.SetActive(m_currentScreen != m_screenQtty - 1);
        LeftArrow.SetActive(m_currentScreen != 0);    
    }

    public void InitializeCountryButtons ()
    {
        // Start calls this and so can outside code; the flag keeps the clusters from being cloned
        // twice.
        if (m_initialized == true)
        {
            return;
        }

        GameMapper.CountryName[] values = (GameMapper.CountryName[])System.Enum.GetValues(typeof(GameMapper.CountryName));
        List<GameMapper.CountryName> countryList = new List<GameMapper.CountryName>(values);

        // remove none from the list
        countryList.Remove(GameMapper.CountryName.None);
        int qtdCountries = countryList.Count;

        // Ceiling division: 20 countries at 8 per screen gives (20 + 7) / 8 = 3 pages.
        // CountriesPerScreen must not be 0.
        int totalScreens = (qtdCountries + CountriesPerScreen - 1) / CountriesPerScreen;
        m_screenQtty = totalScreens;

        float offset = CountryScreenOffset;

        m_screenPositions = new List<Vector3>();
        // Page 0 is the template itself, shown with the panel at its origin.
        m_screenPositions.Add(Vector3.zero);

        for (int i = 0; i < totalScreens - 1 /* -1 is to dont count the first cluster */; i++)
        {
            Transform currentClusterTransform = Instantiate(CountryClusterTemplate, Vector3.zero, Quaternion.identity) as Transform;
            currentClusterTransform.parent = CountryClusterTemplate.transform.parent;
            currentClusterTransform.localScale = CountryClusterTemplate.localScale;
            // Clone i sits (i + 1) offsets to the right of the template. With an offset of 1000,
            // clones go to +1000 and +2000, and the page positions become -1000 and -2000.
            currentClusterTransform.localPosition = CountryClusterTemplate.localPosition + new Vector3(offset, 0, 0);
            m_screenPositions.Add(new Vector3(-offset, 0, 0));

            offset += CountryScreenOffset;
        }

        // includeInactive is true, so buttons inside hidden clusters are found too. Countries are
        // handed out in the order this call returns the buttons.
        m_countryButtons = new List<CountryButton>(gameObject.GetComponentsInChildren<CountryButton>(true));
        for (int i = 0; i < m_countryButtons.Count; ++i)
        {
            if (i < countryList.Count)
            {
                m_countryButtons[i].SetCountry(countryList[i], this);
            }
            else
            {
                // Slots beyond the number of countries get None.
                m_countryButtons[i].SetCountry(GameMapper.CountryName.None, this);
            }
        }

        m_initialized = true;
    }

    public override void HandleAndroidBackButton ()
    {
        HandleBackButton ();
    }

    void Update ()
    {
        float currentFingerX = 0;

        // One swipe per press: m_touching is cleared once a page changes, so the finger must lift
        // and press again to turn another page.
        if(Input.GetMouseButtonDown(0) && !m_touching)
        {
            // First touch detected. Save finger position.
            m_lastFingerX = Input.mousePosition.x;
            m_touching = true;
        }

        if (Input.GetMouseButtonUp(0) && m_touching)
        {
            m_touching = false;
        }

        if(m_touching) {
            currentFingerX = Input.mousePosition.x;
            // Dragging right reveals the page to the left, so it goes back a page; dragging left
            // goes forward.
            if(currentFingerX > m_lastFingerX + SlideThresh)
            {
                m_touching = false;
                PreviousCountryScreen();
            }

            if(currentFingerX < m_lastFingerX - SlideThresh)
            {
                m_touching = false;
                NextCountryScreen();
            }

        }
    }

}
