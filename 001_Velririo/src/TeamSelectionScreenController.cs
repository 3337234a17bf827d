/*
 * Runs the team selection screen. Picking a team button loads that team's definition from
 * GameMapper, resets the captain choice to captain A, and refreshes the portraits, names and four
 * stat bars; picking a captain button changes only the selected captain and its name labels. Each
 * enable highlights the default team button and loads the AdventureTime definition. Back and
 * Continue choose the next screen by in-game, single-player or multiplayer state, and Continue
 * stores the team, the current country and the captain in GameFlowController.
 */
using UnityEngine;

public class TeamSelectionScreenController : CopatoonScreen
{
	/// <summary>
	/// Targets for HandleBackButton and HandleContinueButton outside single-player flow; the
	/// single-player cases use the inherited screens.
	/// </summary>
	public UIController.UIScreen						PreviousScreenIfInGame;
	public UIController.UIScreen						PreviousScreenIfMultiplayer;
	public UIController.UIScreen						NextScreenIfMultiplayer;
	
	public UILabel										TeamName;
	/// <summary>
	/// Every label gets the same localized captain name.
	/// </summary>
	public UILabel[]									CaptainName;
	
	public UISprite										TeamPortrait;
	public UISprite										CaptainPortrait;
	public UISprite										CaptainPortraitMultiA;
	public UISprite										CaptainPortraitMultiB;
	
	/// <summary>
	/// Each bar in an array gets the same value of the selected team's stat.
	/// </summary>
	public UIProgressBar[]								SpeedBar;
	public UIProgressBar[]								PassingBar;
	public UIProgressBar[]								ShootingBar;
	public UIProgressBar[]								TackleBar;
	
	public GameObject									InternalCallIn;
	public GameObject									InternalCallOut;
	public GameObject									MobileCaptains;
	public GameObject									WebCaptains;
	
	public TeamButton									DefaultTeamButton;

	
	/// <summary>
	/// Set on enable and on each team click; every refresh reads it, so it must be set before
	/// ResetCaptains or UpdateTeamInfo run.
	/// </summary>
	private GameMapper.TeamDefinition					m_selectedTeamDefs;		
	private GameMapper.CharacterName					m_selectedCaptain;
	
	/// <summary>
	/// Currently highlighted team button, set by DefaultClicks or a click and reset on the next
	/// click or on disable.
	/// </summary>
	private TeamButton									m_lastButton;
	private CaptainButton								m_lastCaptainButton;
	
	
	public TeamSelectionScreenController()
		: base()
	{
		
	}
	
	/// <summary>
	/// The mobile captain group is shown and the web group hidden before any enable.
	/// </summary>
	void Awake(){
		WebCaptains.SetActive (false);
		MobileCaptains.SetActive(true);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		DefaultClicks();
		
		// The captain button is the CaptainButton component on captain A's portrait parent, looked
		// up by type name.
		m_lastCaptainButton = CaptainPortraitMultiA.transform.parent.GetComponent ("CaptainButton") as CaptainButton;
		m_lastCaptainButton.SetClicked();
		
		m_lastButton.SetClicked();
		
		// The AdventureTime definition is loaded whichever button DefaultClicks highlighted.
		m_selectedTeamDefs = GameMapper.Instance.GetTeamDefinition(GameMapper.TeamName.AdventureTime);
		ResetCaptains();
		
		UpdateTeamInfo();
	}
	
	void Start()
	{
		m_lastCaptainButton = CaptainPortraitMultiA.transform.parent.GetComponent ("CaptainButton") as CaptainButton;
		m_lastCaptainButton.SetClicked();
	}
	
	
	protected override void OnDisable() 
	{
		base.OnDisable();
		
		m_lastButton.ResetClick();
		m_lastCaptainButton.Reset();
	}
	
	private void FillTeamInfo()
	{
		ResetCaptains ();
		
		UpdateTeamInfo();
	}
	
	/// <summary>
	/// Un-highlights the previous captain button and refreshes only the name labels; portraits and
	/// stats stay as they are.
	/// </summary>
	public void CaptainButtonClicked(GameMapper.CharacterName p_cap, CaptainButton p_button)
	{
		if(m_lastCaptainButton != null) {
		    m_lastCaptainButton.Reset();
		}
		
		m_lastCaptainButton = p_button;
		
		m_selectedCaptain = p_cap;
		
		RefreshCaptainName();
	}
	
	public void RefreshCaptainName()
	{
		foreach(UILabel label in CaptainName)
		{
			// The key uses the lowercased enum name, so a captain named Abc reads
			// "captain_name_abc".
			label.text = Localization.Get("captain_name_" + m_selectedCaptain.ToString().ToLower());
		}
	}
	
	public void TeamButtonClicked(GameMapper.TeamName p_team, TeamButton p_button)
	{
		if(m_lastButton != null) {
			m_lastButton.ResetClick();
		}
		
		m_lastButton = p_button;
		
		m_selectedTeamDefs = GameMapper.Instance.GetTeamDefinition(p_team);
		
		FillTeamInfo();
	}
	
	private void DefaultClicks()
	{
		if(DefaultTeamButton != null) {
			DefaultTeamButton.SetClicked();
			m_lastButton = DefaultTeamButton;
		}
	}
	
	/// <summary>
	/// Every team change makes captain A the selected captain, highlighting its button and
	/// resetting captain B's.
	/// </summary>
	private void ResetCaptains()
	{
		m_selectedCaptain = m_selectedTeamDefs.CaptainA;
		
		// m_lastCaptainButton must point at captain A's button so the next captain click
		// un-highlights it.
		m_lastCaptainButton = CaptainPortraitMultiA.transform.parent.GetComponent ("CaptainButton") as CaptainButton;
		m_lastCaptainButton.SetClicked();
		
		CaptainPortraitMultiB.transform.parent.GetComponent ("CaptainButton").GetComponent<CaptainButton>().Reset();
	}
	
	/// <summary>
	/// Portrait sprites are optional and null-checked, but TeamName and the label and bar arrays
	/// must be assigned.
	/// </summary>
	private void UpdateTeamInfo()
	{
		if(CaptainPortrait != null)
		{
			CaptainPortrait.spriteName = "captain_" + m_selectedCaptain.ToString().ToLower();
			CaptainPortrait.MakePixelPerfect();
		}
		
		if(CaptainPortraitMultiA != null && CaptainPortraitMultiB != null)
		{
			CaptainPortraitMultiA.spriteName = "captain_" + m_selectedTeamDefs.CaptainA.ToString().ToLower();
			CaptainPortraitMultiA.MakePixelPerfect();
			// Each captain button is given its captain, which it passes back through
			// CaptainButtonClicked.
			CaptainPortraitMultiA.transform.parent.GetComponent ("CaptainButton").GetComponent<CaptainButton>().Captain = m_selectedTeamDefs.CaptainA;
			
			CaptainPortraitMultiB.spriteName = "captain_" + m_selectedTeamDefs.CaptainB.ToString().ToLower();
			CaptainPortraitMultiB.MakePixelPerfect();
			CaptainPortraitMultiB.transform.parent.GetComponent ("CaptainButton").GetComponent<CaptainButton>().Captain = m_selectedTeamDefs.CaptainB;
		}
		
		if(TeamPortrait != null)
		{
			TeamPortrait.spriteName = "team_" + m_selectedTeamDefs.Team.ToString();
			TeamPortrait.MakePixelPerfect();
			
			// Scale is set after MakePixelPerfect, so the portrait shows at 80% of its
			// pixel-perfect size.
			TeamPortrait.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
		
		// The lookup key is lowercase, but the shown name is upper-cased; the team sprite name
		// above keeps the enum's own case.
		TeamName.text = Localization.Get("team_name_" + m_selectedTeamDefs.Team.ToString().ToLower()).ToUpper();
		
		RefreshCaptainName();
		
		foreach(UIProgressBar bar in SpeedBar)
		{
			bar.value = m_selectedTeamDefs.Speed;
		}
		
		foreach(UIProgressBar bar in PassingBar)
		{
			bar.value = m_selectedTeamDefs.Passing;
		}
		
		foreach(UIProgressBar bar in ShootingBar)
		{
			bar.value = m_selectedTeamDefs.Shooting;
		}
		
		foreach(UIProgressBar bar in TackleBar)
		{
			bar.value = m_selectedTeamDefs.Tackle;
		}
	}
	
	/// <summary>
	/// The in-game check comes first, so it wins even in single-player games.
	/// </summary>
	public void HandleBackButton()
	{
		if(UIController.Instance.IsInGame())
		{
			UIController.Instance.ShowScreen(PreviousScreenIfInGame);
		}
		else if(GameFlowController.Instance.IsSinglePlayer)
		{
			UIController.Instance.ShowScreen(PreviousScreen);
		}
		else
		{
			UIController.Instance.ShowScreen(PreviousScreenIfMultiplayer);
		}
	}

	public void HandleContinueButton()
	{
		// Only the team and captain change; the player's current country is passed back unchanged.
		GameFlowController.Instance.SetPlayerTeam(m_selectedTeamDefs.Team, GameFlowController.Instance.PlayerTeam.Country, m_selectedCaptain);
		
		if(GameFlowController.Instance.IsSinglePlayer)
			ShowNextScreen();
		else
			UIController.Instance.ShowScreen(NextScreenIfMultiplayer);
	}

	/// <summary>
	/// Android's back key acts the same as the on-screen back button.
	/// </summary>
	public override void HandleAndroidBackButton()
	{
		HandleBackButton();
	}
}
