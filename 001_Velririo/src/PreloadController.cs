/*
 * Waits for the splash screen, then either shows a terms prompt or moves to the next scene. Awake
 * uses the system language if it is in the supported list, else English. After the splash ends and
 * while no TermsAccepted file exists, Update spawns the prompt once under the UI anchor, stores
 * the language and fills the prompt's labels through Localization. The next scene loads once no
 * prompt object exists, so destroying the prompt lets the flow continue.
 */
using UnityEngine;
using System.IO;

public class PreloadController : MonoBehaviour {
	
	public SplashScreenController SplashScreen;
	public GameObject termsPrompt;
	public string NextScene = "app_loader";
		
	

	private Transform anchor;
	private bool instantiated = false;
	private GameObject termsInstantiated;
	
	UILabel agreementLabel;

	UILabel sentenceLabel;
	UILabel TermsLabel;
	UILabel PrivacyLabel;
	
	UILabel AcceptLabel;

	string[] languageArray;
	string language;
	int count = 0;
	
	
	void Awake()
	{
		languageArray = new string[] {"French", "Italian", "Russian", "Arabic", "Turkish", "Japanese", "Chinese", "Korean", "Portuguese (Brazilian)", "Spanish"};

		foreach ( string itr in languageArray)
		{
			if ( itr == Application.systemLanguage.ToString()) 
			{
				language = Application.systemLanguage.ToString();
				// count works as a found flag: a match sets it to 1 and stops the search, so
				// English is the fallback only when no entry matched.
				count = 1;
				break;

			}
		}
			
			if ( count == 0 )
			{
				language = "English";
            }
		
	}
	
	// Update is called once per frame
	void Update () {
		if ( SplashScreen.Done )
		{
			if ( !File.Exists(Application.persistentDataPath+"/TermsAccepted") && !instantiated )
			{
				anchor = GameObject.Find("UI Root").transform.FindChild("Camera/Anchor");
				termsInstantiated = Instantiate(termsPrompt, anchor.transform.position, Quaternion.identity) as GameObject;
				termsInstantiated.transform.parent = anchor;

                PlayerPrefs.SetString("Language", language);

				agreementLabel = GameObject.Find("AgreementLabel").GetComponent<UILabel>();
				sentenceLabel = GameObject.Find("SentenceLabel").GetComponent<UILabel>();
				TermsLabel = GameObject.Find("TermsLabel").GetComponent<UILabel>();
				PrivacyLabel = GameObject.Find("PrivacyLabel").GetComponent<UILabel>();
				AcceptLabel = GameObject.Find("AcceptLabel").GetComponent<UILabel>();
				instantiated = true;

				if ( language == "Arabic")
				{
                		sentenceLabel.fontSize = 50;
				}
	
				//localize down here
				agreementLabel.text = Localization.Get("Agreement");
				sentenceLabel.text = Localization.Get("Declaration");
				TermsLabel.text = Localization.Get("Terms");
				PrivacyLabel.text = Localization.Get("Privacy");
				AcceptLabel.text = Localization.Get("Accept");
			}
			
			if ( termsInstantiated == null )
			{
				Application.LoadLevel(NextScene);
			}
			
		}
	
	}
}
