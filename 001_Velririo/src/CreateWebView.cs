/*
 * Opens the privacy policy or terms of use in an Android web view. It loads a remote page when
 * Unity reports any network reachability, and a local HTML copy under persistentDataPath
 * otherwise. Both click handlers use isInternetAvailable to make that choice.
 */
using UnityEngine;
public class CreateWebView : MonoBehaviour {

	public static void OnPrivacyClick() { // Callback when Privacy Policy button is tapped
		string PrivacyLocation = "file:///" + Application.persistentDataPath + "/Privacy.html";
		
		if (isInternetAvailable()) {
			Debug.Log("Internet is available");
			EtceteraAndroid.showCustomWebView ("http://www.kids-channel.example/legal/priv_tou.html#textBox_priv",false,false);	}
		else if(!isInternetAvailable()) {
			Debug.Log("Internet is not available");
			EtceteraAndroid.showCustomWebView (PrivacyLocation,false,false);
		}
		
	}
	public static void OnTermsClick() {	// Callback when Terms of Use button is tapped
		
		string TermsLocation = "file:///" + Application.persistentDataPath + "/Terms.html";
		
		
		if (isInternetAvailable()) {
			Debug.Log("Terms of service internet available");
			EtceteraAndroid.showCustomWebView ("http://www.kids-channel.example/legal/priv_tou.html#textBox_tou",false,false);	}
		else if(!isInternetAvailable()) {
			Debug.Log("Terms of service internet is not available");
			EtceteraAndroid.showCustomWebView (TermsLocation,false,false);
		}
	}
	/// <summary>
	/// LAN or carrier data give true, while NotReachable and any other value give false, so the
	/// initial true is always overwritten.
	/// </summary>
	static public bool isInternetAvailable() {
		
		
		bool isAvailable = true;
		switch (Application.internetReachability) {
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			isAvailable = true;
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			isAvailable = true;
			break;
		case NetworkReachability.NotReachable:
		default:
			isAvailable = false;
			break;
		}
		
		return  isAvailable;
	}
}
