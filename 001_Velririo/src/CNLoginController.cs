/*
 * Sends the player to the title scene once they are logged in or choose to play as a guest. A
 * guest resets the shared profile and marks it as age-confirmed, aged 21, with multiplayer
 * unlocked. A login asks the page to open its login window and waits on the profile loader's
 * event, while Update also checks CNProfileController.IsLogged every frame.
 */
using UnityEngine;

public class CNLoginController : MonoBehaviour
{
	public string TitleScene;

	private bool m_login;

	private void Start()
	{
		// A skipped login keeps the local profile; otherwise the player logs in or plays as a guest
		// with the scene's buttons.
		if(Singleton<GameConfiguration>.Instance.SkipLoginScreen)
		{
			Logged(true);
		}
	}
	
	public void LoginButton()
	{
		Login();
	}
	
	public void PlayAsGuestButton()
	{
		CNGameTracking.Track("START");
		Logged(false);
	}
	
	private void Login()
	{
		// Removing before adding keeps a single subscription if the button is pressed again.
		CNProfileLoader.Instance.OnProfileLoaded -= Logged;
		CNProfileLoader.Instance.OnProfileLoaded += Logged;
		Application.ExternalCall("AchievementModule.onOpenWindow", "login");
	}
	
	private void Logged(bool p_logged)
	{
		if(!p_logged)
		{
			Debug.Log ("Not Logged Reset");
			GameProfile profileData = GameProfileController.Instance.Data;
			profileData.Reset();
			profileData.ReportedAge = 21;
			profileData.ConfirmedAge = true;
			profileData.UnlockMultiplayer = true;
		}

		LoadLevelController.LoadLevel(TitleScene);
	}
	
	protected void Update()
	{
		CNGameTracking.Track("INIT");
		// Reading IsLogged can itself start a profile load, which CNProfileLoader spaces at least
		// five seconds apart.
		if(!CNProfileController.IsLogged)
		{
			return;
		}

		Logged(true);
	}
}
