/*
 * Runs the login chain through CNProfileController and then downloads the player's profile.
 * LoadProfile checks login, then authorization, then reads TEGid, authid and authpass in turn;
 * each step subscribes to the next event and unsubscribes when it fires, and a failed check ends
 * the chain. With TEGid and authid present it fetches the service URL and reads the version and
 * data from the JSON reply into GameProfileController. The result is reported through
 * OnProfileLoaded, and m_loading plus a five-second gap keep loads from overlapping.
 */
using UnityEngine;
using System;
using System.Collections;

using LitJson;


/// <summary>
/// LORVORIX profile loader.
/// </summary>
public class CNProfileLoader : MonoBehaviour
{
	protected class ApiError
	{
		public int			code;
		public bool			success;
		public string		description;
	}
	
	private static CNProfileLoader 	m_profileLoader;
	
	/// <summary>
	/// Profile version from the server, sent back with each save and replaced by each reply.
	/// </summary>
	public static int				ProfileVersion = 0;
	
	/// <summary>
	/// Raised once per finished load with whether a profile was read.
	/// </summary>
	public event Action<bool>		OnProfileLoaded;
	
	/// <summary>
	/// True from LoadProfile until ProfileLoaded, so overlapping calls are ignored.
	/// </summary>
	private bool					m_loading;
	/// <summary>
	/// Starting below zero makes the "&gt; 0" test skip the five-second gap for the first load.
	/// </summary>
	private float					m_lastLoad = -10f;

	public static CNProfileLoader Instance
	{
		get
		{
			if (m_profileLoader == null)
			{
				GameObject go = new GameObject("CNProfileLoader");
				m_profileLoader = go.AddComponent<CNProfileLoader>();
			}
			
			return m_profileLoader;
		}
	}

	private void DebugLog (string p_text)
	{
		Debug.Log (p_text);
	}
	
	/// <summary>
	/// For example, after a load starting at 12 s, a call at 15 s returns at once, while one at
	/// 17.5 s goes ahead if the first has finished.
	/// </summary>
	public void LoadProfile()
	{
		if (m_loading || (m_lastLoad > 0f && Time.time - m_lastLoad < 5f))
		{
			return;
		}

		DebugLog("Load profile");
		m_loading = true;
		m_lastLoad = Time.time;
		
		// Subscribing before the request matters, because a busy controller or a simulated answer
		// raises the event during the call.
		CNProfileController.Instance.onCheckLogin += CheckLogin; 
		CNProfileController.Instance.CheckUserLogin();
	}
	
	/// <summary>
	/// Each handler removes itself first, so one answer moves the chain forward exactly once.
	/// </summary>
	protected void CheckLogin(bool p_valid)
	{
		CNProfileController.Instance.onCheckLogin -= CheckLogin;
		DebugLog("CheckLogin");
		if(p_valid)
		{
			CNProfileController.Instance.onCheckAuthorization += CheckAuthorization;
			CNProfileController.Instance.CheckAuthorization();
		}
		else
		{
			ProfileLoaded(false);
		}
	}

	protected void CheckAuthorization(bool p_valid)
	{
		CNProfileController.Instance.onCheckAuthorization -= CheckAuthorization;
		DebugLog("CheckAuthorization");
		if(p_valid)
		{
			CNProfileController.Instance.onTEGIdReceived += TEGIdReceived;
			CNProfileController.Instance.RequestTEGId();
		}
		else
		{
			ProfileLoaded(false);
		}
	}

	/// <summary>
	/// The cookie value is not checked here; an empty TEGid is only caught in AuthPassReceived.
	/// </summary>
	protected void TEGIdReceived(string p_data)
	{
		CNProfileController.Instance.onTEGIdReceived -= TEGIdReceived;
		CNProfileController.Instance.onAuthIdReceived += AuthIdReceived;
		CNProfileController.Instance.RequestAuthId();
	}

	protected void AuthIdReceived(string p_data)
	{
		CNProfileController.Instance.onAuthIdReceived -= AuthIdReceived;
		CNProfileController.Instance.onAuthPassReceived += AuthPassReceived;
		CNProfileController.Instance.RequestAuthPass();
	}

	/// <summary>
	/// Only TEGid and authid decide whether the download starts; an empty authpass does not stop
	/// it.
	/// </summary>
	protected void AuthPassReceived(string p_data)
	{
		CNProfileController.Instance.onAuthPassReceived -= AuthPassReceived;

		// Both values come from the static fields, which were set to null on empty answers or
		// timeouts.
		if(!string.IsNullOrEmpty(CNProfileController.TEGid) && 
		   !string.IsNullOrEmpty(CNProfileController.AUTHid))
		{
			StartCoroutine(LoadPlayerProfile());
		}
		else
		{
			ProfileLoaded(false);
		}
	}

	
	/// <summary>
	/// Plain GET of the service URL. Any reply without an error marks
	/// CNProfileController.ProfileLoaded, but only a profile deserialized into
	/// GameProfileController counts as loaded for the event.
	/// </summary>
	private IEnumerator LoadPlayerProfile()
	{
		string url = Singleton<GameConfiguration>.Instance.ServiceUrl;

		WWW con = null;
		// With an empty URL no request is made, con stays null, and the load ends as "not logged
		// in".
		if(!string.IsNullOrEmpty(url)) 
		{
			con = new WWW(url);
			yield return con;
		}

		// One more frame passes before the reply is read.
		yield return null;
		
		bool	profileLoaded = false;
		
		if(con != null)
		{
			if(con.isDone)
			{
				if(string.IsNullOrEmpty(con.error))
				{
					string response = con.text;
					DebugLog("LoadPlayerProfile Response: " + response);
					
					try
					{
						// The reply must contain the text "version" before it is parsed; parse
						// errors land in the catch below.
						if (response.Contains ("version"))
						{
							JsonData data = null;
							
							data = JsonMapper.ToObject(response);
							
							
							if (data != null)
							{
								if(data["version"] != null) {
									// A version that is not an int fails the cast and lands in the
									// catch, keeping the old version.
									ProfileVersion = (int)data["version"];
								}
								else
								{
									Debug.LogError("data[version] == null");
								}
								
								if (data["data"] != null)
								{				
									DebugLog("data[\"data\"]: " + data["data"]);
									// The "data" subtree is turned back into JSON so LitJson can
									// map it onto GameProfile.
									string tempData = JsonMapper.ToJson(data["data"]);
									DebugLog ("tempData: " + tempData);
									
									if (!string.IsNullOrEmpty(tempData))
									{
										DebugLog ("Loading Profile Data with: " + tempData);
										GameProfileController.Instance.Data = JsonMapper.ToObject<GameProfile>(tempData);
										DebugLog ("Profile Data after Load: " + GameProfileController.Instance.Data);
										
										// Only this line can set the result to true.
										profileLoaded = GameProfileController.Instance.Data != null;
									}
									else
									{
										Debug.LogError("tempData == null || empty");
									}
								}
								else {
									Debug.LogError(		"Failed to load data from the API. "
														+ "A new profile will be created.\n" + response);
								}
							}
							else
							{
								Debug.LogError("data == null : " + data);
							}
						}
						else
						{
							Debug.LogError ("Invalid data received from API. \n" + response);
						}
					}
					catch(Exception ex)
					{
						Debug.LogError(		"Failed to load data from the API. "
											+ "A new profile will be created.\n" + ex.Message + "\n" 
											+ ex.StackTrace + "\n" + response);
					}
					
					yield return null;
					
					// Set after an error-free reply even when parsing failed, which lets IsLogged
					// become true with the existing profile.
					CNProfileController.ProfileLoaded = true;
				}
				else
				{
					Debug.LogError("Failed to load user profile from the server at " + url + "\n" + con.error);
				}
			}
			else
			{
				Debug.LogError("Failed to connect to the server at " + url);
			}
		}
		else
		{
			Debug.LogError("User is not logged in.");
		}

		if(con != null)
		{
			con.Dispose();
		}
		// Every path reaches this, so m_loading is always cleared and listeners always hear back.
		ProfileLoaded(profileLoaded);
	}
	
	/// <summary>
	/// Clears m_loading before raising the event, so a listener can start a new load, subject to
	/// the five-second gap.
	/// </summary>
	protected void ProfileLoaded(bool p_loaded)
	{
		m_loading = false;
		DebugLog("ProfileLoader.ProfileLoaded: " + p_loaded);
		
		if(OnProfileLoaded != null)
		{
			OnProfileLoaded(p_loaded);
		}
	}
}
