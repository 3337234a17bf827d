using System.IO;
using UnityEngine;


public class TosPopupHandler : MonoBehaviour
{

    private string sceneToLoad="app_loader";
	// Use this for initialization
	void Start () {
	}
	
	

	public void OnPrivacyPolicyClick()
	{
		// Callback when the Privacy Policy button is tapped
		CreateWebView.OnPrivacyClick ();
	}
	public void OnTermsOfUseClick()
	{
		// Callback when the Terms of Use button is tapped
		CreateWebView.OnTermsClick ();
	}

    public void OnAcceptClick()
	{

		// Create a file with the location provided in the function.
		File.Create (Application.persistentDataPath + "/TermsAccepted").Close ();
		
		// Load the next level.
		Application.LoadLevel(sceneToLoad);
		
	}



}
