/*
 * Routes this menu screen's buttons to other screens through UIController, to a store link through
 * UrlButtonComponent, to Upsight content requests, and to the privacy and terms pages through
 * CreateWebView. Awake hides every object in IOSOnlyElements before the screen is used.
 */
using UnityEngine;

public class CNScreenController : CopatoonScreen
{
	public string PrivacyPolicyUrl;
	public string TermsOfUseUrl;
	public string AndroidStoreGameLink;
	public string AppleStoreGameLink;
	public string AmazonStoreGameLink;
	public string AmazonMoreGamesLink;

	public GameObject[] IOSOnlyElements;

	void Awake ()
	{
		// A null entry in IOSOnlyElements would throw here, so every slot in the array needs an
		// object.
		foreach (GameObject element in IOSOnlyElements)
		{
			element.SetActive(false);
		}
	}

	void Start ()
	{
	}

	public void HandleHelpButton ()
	{
		UIController.Instance.ShowScreen (UIController.UIScreen.Help);
	}

	public void HandleRateButton ()
	{
		// Only the Android store link is opened here, whatever platform is running.
		UrlButtonComponent.OpenURL (AndroidStoreGameLink);
	}

	public void HandleLeaderboardButton ()
	{
		Upsight.sendContentRequest ("game_gamecenter");
	}
	
	public void HandleSettingsButton ()
	{
		UIController.Instance.ShowScreen (UIController.UIScreen.Settings);
	}

	public void HandleMoreGamesButton ()
	{
		Debug.Log ("More games");
		Upsight.sendContentRequest ("game_moregames");
	}

	public void HandleAchievementsButton ()
	{
		// Sends the same content request as the leaderboard button, so both buttons open the same
		// content.
		Upsight.sendContentRequest ("game_gamecenter");
	}

	public void HandleCreditsButton ()
	{
		UIController.Instance.ShowScreen (UIController.UIScreen.Credits);
	}

	public void HandlePrivacyPolicyButton ()
	{
		CreateWebView.OnPrivacyClick();

	}

	public void HandleTermsButton ()
	{
		CreateWebView.OnTermsClick();

	}

	public override void HandleAndroidBackButton ()
	{
		ShowPreviousScreen ();
	}
}
