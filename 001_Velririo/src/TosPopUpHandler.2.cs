using UnityEngine;

using System.IO;

public class TosPopUpHandler : MonoBehaviour {

	CreateWebView createWebView;
	string sceneToLoad = "app_loader";

	// Use this for initialization
	void Start () {
		createWebView = GetComponentInChildren<CreateWebView>();
	}

	/*To trigger CS/TA function from Terms*/
	public void TermsOfUseClicked(){
		Debug.Log("clicked");
		CreateWebView.OnTermsClick();
	}

	/*To trigger CS/TA function from PrivacyPolicy*/
	public void PrivacyPolicyClicked(){
		Debug.Log("Privacy Clicked");
		CreateWebView.OnPrivacyClick();
	}

	/*Create Empty file In persistent Folder i.e. to show TOS popup for first time only
	 * and If player has accept the TOS then the game will move to the next scene*/
	public void AcceptBtnClicked(){

		// Only the file's existence marks acceptance; it is created empty and File.Create
		// overwrites an existing one.
		File.Create(Application.persistentDataPath+"/"  + "TermsAccepted" ).Close();
		Application.LoadLevel(sceneToLoad);
	
	}
}
