/*
 * On Start it loads the locally stored profile and reports success straight away, which finds the
 * CNLoadingController on the same GameObject and tells it loading is done. LoadConfigurationFile
 * instead downloads the configuration XML from the game path, drops any text before the first '<',
 * and after a successful parse waits on CNProfileLoader for the remote profile.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// LORVORIX Application load controller.
/// </summary>
public class CNApplicationLoadController : MonoBehaviour
{
	private const string CONFIG_FILE_LOCATION = "config.xml";

	protected void Start()
	{
		Debug.Log("CNApplicationLoadController Reset");
		GameProfileController.Instance.LoadProfileLocal();
		ProfileLoaded(true);
	}

	protected IEnumerator LoadConfigurationFile()
	{
		WWW con = new WWW(Singleton<GameConfiguration>.Instance.GamePath + CONFIG_FILE_LOCATION);
		yield return con;

		if(con.isDone && string.IsNullOrEmpty(con.error))
		{	
			string configFile = con.text.Substring(con.text.IndexOf('<'));;
			if(Singleton<GameConfiguration>.Instance.LoadFromXml(configFile))
			{
				CNProfileLoader.Instance.OnProfileLoaded += ProfileLoaded;
				CNProfileLoader.Instance.LoadProfile();
			}
		}
	}

	protected void ProfileLoaded(bool p_success)
	{
		// Unsubscribing first gives one answer per load; after Start nothing is subscribed, and
		// removing an absent handler does nothing.
		CNProfileLoader.Instance.OnProfileLoaded -= ProfileLoaded;
		UnityEngine.Debug.Log("LoadController.ProfileLoaded: " + p_success);
		
		CNLoadingController controller = gameObject.GetComponent<CNLoadingController>();
		controller.LoadComplete();
	}
}
