/*
 * Talks to the hosting web page through one JavaScript entry point to check login and
 * authorization and to read three cookies, and posts the player's profile as JSON to the
 * configured service. Each request records its name and starts a one-second countdown, and the
 * page answers by SendMessage to a named private callback. That callback checks the pending
 * request name before raising the matching event, while Update raises the failure event if the
 * countdown runs out. A new request made while one is pending fails at once, and a save is dropped
 * while another is still running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using LitJson;

/// <summary>
/// LORVORIX profile controller.
/// </summary>
public class CNProfileController : MonoBehaviour
{
	private const string LOGIN_REQUEST					= "isLoggedIn";
	private const string LOGGED							= "LOGGED";
	private const string LOGIN_FAILED					= "LOG_FAILED";
	
	private const string AUTHORIZATION_REQUEST			= "checkAuthorization";
	private const string AUTHORIZED						= "AUTHORIZED";
	private const string AUTHORIZATION_FAILED			= "AUTHORIZED_FAILED";
	
	private const string COOKIE_REQUEST					= "readCookie";
	private const string TEGID_COOKIE					= "TEGid";
	private const string AUTHID_COOKIE					= "authid";
	private const string AUTHPASS_COOKIE				= "authpass";
	
	private const string JS_REQUEST_METHOD				= "UnityRequest";
	
	/// <summary>
	/// Seconds a page answer may take before ControlJSRequestTimeOut reports failure; Update also
	/// compares the time since the last save against it.
	/// </summary>
	private const float JS_TIMEOUT_DELAY				= 1f;
	
	//////////////////
	// EVENT DELEGATES
	//////////////////
	public event Action<string> 						onTEGIdReceived;
	public event Action<string> 						onAuthIdReceived;
	public event Action<string> 						onAuthPassReceived;
	public event Action<bool> 							onCheckLogin;
	public event Action<bool> 							onCheckAuthorization;
	
	
	/// <summary>
	/// Cached login result; once true it stays true, since nothing in this class sets it back.
	/// </summary>
	private static bool		m_logged					= false;
	
	/// <summary>
	/// Countdown for the pending page request, reduced by frame time in ControlJSRequestTimeOut.
	/// </summary>
	private float			m_jsRequestTime				= 0f;
	/// <summary>
	/// True from DoJSRequest until the matching callback or the timeout clears it.
	/// </summary>
	private bool			m_waitingJSToAnswer			= false;
	/// <summary>
	/// Name of the pending request, matched by IsResult; empty means nothing is pending, so late
	/// answers are ignored.
	/// </summary>
	private string			m_lastJSCall				= string.Empty;
	/// <summary>
	/// Which cookie the pending read is for, so the timeout and the simulated answer pick the right
	/// handler.
	/// </summary>
	private string			m_cookieName				= string.Empty;
	
	/// <summary>
	/// Cookie values from the page, null whenever the page answered empty or timed out; IsLogged
	/// and CNProfileLoader read them.
	/// </summary>
	public static string	TEGid						= null;
	public static string	AUTHid						= null;
	public static string	AUTHPass					= null;
	/// <summary>
	/// Set by CNProfileLoader once the profile service answers without an error.
	/// </summary>
	public static bool		ProfileLoaded				= false;
	
	private float			m_lastSaveTime				= 0f;
	
	/// <summary>
	/// Counts saves dropped because the player was not logged in or a save was still running;
	/// SaveUserData resets it when a save starts.
	/// </summary>
	private int				m_failedSaves				= 0;
	
	/// <summary>
	/// The running save request; non-null exactly while a save is in flight, which is what Saving
	/// reports.
	/// </summary>
	private WWW				m_con;
	
	private bool			SimulateJSSuccessfulResponse;
	
	/// <summary>
	/// Once true the value is cached. While false, every read asks CNProfileLoader to load the
	/// profile, and needs all three cookies plus a loaded profile to turn true.
	/// </summary>
	public static bool IsLogged
	{
		get 
		{
			if (m_logged)
			{
				return m_logged;
			}
	
			m_logged = 
				!string.IsNullOrEmpty (TEGid) && 
				!string.IsNullOrEmpty (AUTHid) && 
				!string.IsNullOrEmpty (AUTHPass) &&
				ProfileLoaded;
			
			if (!m_logged)
			{
				CNProfileLoader.Instance.LoadProfile ();
			}
			
			return m_logged;
		}
	}
	
	private static CNProfileController	m_profileController;
	
	/// <summary>
	/// Uses the cached instance, or any in the scene, or creates a new GameObject that survives
	/// scene loads.
	/// </summary>
	public static CNProfileController Instance
	{
		get
		{
			if (m_profileController == null)
			{
				m_profileController = (CNProfileController)FindObjectOfType(typeof(CNProfileController));
				
				if (m_profileController == null)
				{
					GameObject go = new GameObject("CNProfileController");
					m_profileController = go.AddComponent<CNProfileController>();
						
					DontDestroyOnLoad(go);
				}
			}
			
			return m_profileController;
		}
	}
	
	private void DebugLog (string p_text)
	{
		Debug.Log (p_text);
	}
	
	/// <summary>
	/// A second copy is destroyed only if Instance has already cached a different one.
	/// </summary>
	private void Awake()
	{
		if (m_profileController != null && m_profileController != this)
		{
			Destroy(gameObject);
		}
	}
	
	private void Start()
	{
		if (m_con != null)
		{
			m_con.Dispose ();
			m_con = null;
		}
	}
	
	public void Initialize()
	{
	}

	private void Update()
	{
		// The timeout check has to run every frame, because the page may never answer.
		ControlJSRequestTimeOut();

		float time = Time.time - m_lastSaveTime;
		if (time < JS_TIMEOUT_DELAY)
		{
			return;
		}
	}
	
	/// <summary>
	/// A save is on its way to the profile service; SaveUserData drops any other until it has ended.
	/// </summary>
	public bool Saving
	{
		get { return m_con != null; }
	}
	
	/// <summary>
	/// Serializes GameProfileController.Instance.Data with LitJson and hands it to SaveUserData
	/// unless the result is empty.
	/// </summary>
	public void SaveUserInformation(bool p_forced)
	{
		if (p_forced)
			Debug.Log ("[HARD SAVE]");
		
		m_lastSaveTime = Time.time;
			
		string profileData = JsonMapper.ToJson(GameProfileController.Instance.Data);
			
		// After more than 10 dropped saves, for example an 11th drop, the running connection is
		// disposed and cleared so this save can start.
		if(m_failedSaves > 10)
		{
			if (m_con != null)
			{
				m_con.Dispose();
				m_con = null;
			}
				
			m_failedSaves = 0;
		}
			
		Debug.Log("Requesting SaveUserInformation: " + profileData);
			
		if(!string.IsNullOrEmpty(profileData))
		{
			SaveUserData(profileData);
		}
		else
		{
			Debug.Log("SaveUserInformation> profileData is null or empty.");
		}
	}
	
	/// <summary>
	/// When the player is not logged in, the save is dropped and a login attempt is started
	/// instead; while a save is running, the new one is dropped rather than queued.
	/// </summary>
	protected void SaveUserData(string p_data)
	{
		if(!IsLogged)
		{
			m_failedSaves++;
			CNProfileLoader.Instance.LoadProfile();
			Debug.LogWarning("Not logged... Not saving. Trying to log in:");
			return;
		}

		if(m_con != null)
		{
			m_failedSaves++;
			Debug.LogWarning("Connection not done yet...");
			return;
		}
		
		// The current profile version goes in the query, for example "?version=3"; the reply to
		// the save updates it.
		string URL = Singleton<GameConfiguration>.Instance.ServiceUrl + "?version=" + CNProfileLoader.ProfileVersion.ToString();
		
		// The drop counter is reset only when a save actually starts.
		m_failedSaves = 0;
		
		// ASCIIEncoding turns every non-ASCII character in the JSON into '?'.
		ASCIIEncoding encoding = new ASCIIEncoding();
		byte[] postData = encoding.GetBytes(p_data);
			
		// Only the content type is sent; the cookie values appear, masked, in the log line below
		// but not in the request.
		Hashtable headers = new Hashtable ();
		headers.Add("Content-Type", "application/json");
		
		Debug.Log("url: " + URL);
		Debug.Log ("postData: " + p_data);
		Debug.Log ("headers: TEGid=" + TEGid + "; authid=" + (string.IsNullOrEmpty(AUTHid) ? "<none>" : "<hidden>") + "; authpass=" + (string.IsNullOrEmpty(AUTHPass) ? "<none>" : "<hidden>"));
		Debug.Log ("No headers added.");
		
		StartCoroutine(SaveProfileRoutine(URL, postData, headers));
	}
	
	/// <summary>
	/// StartCoroutine runs this up to the first yield at once, so m_con and Saving are set before
	/// SaveUserData returns.
	/// </summary>
	private IEnumerator SaveProfileRoutine(string p_url, byte[] p_postData, Hashtable p_headers)
	{
		m_con = new WWW(p_url, p_postData, p_headers);
		yield return m_con;
		
		if (m_con != null)
		{
			if (string.IsNullOrEmpty(m_con.error))
			{
				string response = m_con.text;
				JsonData data = null;
				
				try
				{
					// Malformed JSON is caught below, so m_con is still cleared for the next save.
					data = JsonMapper.ToObject (response);
					
					if (data != null && data["version"] != null)
					{
						Debug.Log ("SaveProfileRoutine Response: " + response);
						// The server's version is kept for the next save's query string.
						CNProfileLoader.ProfileVersion = (int)data["version"];
					}
					else
					{
						Debug.LogError ("Failed to parse received data on profile save. Current version: " + CNProfileLoader.ProfileVersion + ". Received data:\n" + response);
					}
				}
				catch(Exception ex)
				{
					Debug.LogError ("Failed to parse received data on profile save. Current version: " + CNProfileLoader.ProfileVersion + ". Received data:\n" + response
						+ "\nException: " + ex.Message + "\nStack trace:\n" + ex.StackTrace);
				}
			}
			else
			{
				Debug.LogError("Failed to save user's profile:\n" + m_con.error);
			}
		}
		else
		{
			Debug.LogError ("Failed to establish connection:\n" + m_con);
		}
		
		// Clearing m_con on every path is what lets the next save start.
		if (m_con != null)
		{
			m_con.Dispose();
			m_con = null;
		}

		Debug.Log ("SaveProfileRoutine Finished. Connection: " + m_con);
	}
	
	
	/// <summary>
	/// Runs each frame. When the countdown reaches zero, it raises the pending request's failure:
	/// false for login or authorization, and null for a cookie read. At 60 fps a one-second delay
	/// is about 60 frames.
	/// </summary>
	private void ControlJSRequestTimeOut()
	{
		if (!m_waitingJSToAnswer)
		{
			return;
		}
		
		m_jsRequestTime -= Time.deltaTime;
		
		if (m_jsRequestTime > 0f)
		{
			return;
		}

		switch (m_lastJSCall)
		{
		case LOGIN_REQUEST:
			OnLogin (false);
			break;
		case AUTHORIZATION_REQUEST:
			OnAuthorization (false);
			break;
		case COOKIE_REQUEST:
			if (m_cookieName.Equals (TEGID_COOKIE))
			{
				OnTEGIdReceived(null);
			}
			else if (m_cookieName.Equals (AUTHID_COOKIE))
			{
				OnAuthIdReceived(null);
			}
			else if (m_cookieName.Equals (AUTHPASS_COOKIE))
			{
				OnAuthPassReceived(null);
			}
			break;
		}
		
		// Clearing the cookie name and the pending state makes IsResult reject an answer that
		// arrives after the timeout.
		m_cookieName = string.Empty;
		
		ResetJSRequest();
	}
	
	private void ResetJSRequest()
	{
		m_waitingJSToAnswer = false;
		m_jsRequestTime = JS_TIMEOUT_DELAY;
		m_lastJSCall = string.Empty;
	}
	
	/// <summary>
	/// Accepts a callback only for the pending request, and on a match clears the pending state so
	/// the timeout does not fire as well.
	/// </summary>
	private bool IsResult(string p_requestName)
	{
		if (!m_lastJSCall.Equals (p_requestName))
		{
			return false;
		}
		
		ResetJSRequest ();
		
		return true;
	}
		
	/// <summary>
	/// Sets the pending-request state that the callbacks and the timeout check rely on, then calls
	/// the page.
	/// </summary>
	private void DoJSRequest(string request, string callback, params string[] p_params)
	{
		m_lastJSCall = request;
		m_waitingJSToAnswer = true;
		m_jsRequestTime = JS_TIMEOUT_DELAY;
				
		// The page gets the request, this object's name and the callback to answer by SendMessage,
		// then the request's parameters. Answers are only sent synchronously when the simulation flag
		// is set. Otherwise the answer must arrive by SendMessage to the named callback, or else
		// through the timeout.
		object[] args = new object[3 + p_params.Length];
		args[0] = request;
		args[1] = gameObject.name;
		args[2] = callback;
		p_params.CopyTo(args, 3);
		Application.ExternalCall(JS_REQUEST_METHOD, args);
		if (SimulateJSSuccessfulResponse)
		{
			DebugLog ("SimulatingRequest");
			string result = string.Empty;
			if (request.Equals (LOGIN_REQUEST))
			{
				result = LOGGED;
			}
			else if (request.Equals (AUTHORIZATION_REQUEST))
			{
				result = AUTHORIZED;
			}
			else if (request.Equals (COOKIE_REQUEST))
			{
				if (m_cookieName.Equals (TEGID_COOKIE))
				{
					result = "TEGID_PLACEHOLDER";
				}
				else if (m_cookieName.Equals (AUTHID_COOKIE))
				{
					result = "AUTHID_PLACEHOLDER";
				}
				else if (m_cookieName.Equals (AUTHPASS_COOKIE))
				{
					result = "AUTHPASS_PLACEHOLDER";
				}
			}
			DebugLog (result);
			gameObject.SendMessage(callback, result);
		}
	}
	
	/// <summary>
	/// Only one request can wait at a time; a second one fails at once instead of being queued,
	/// which is why CNProfileLoader chains its requests one after another.
	/// </summary>
	public void CheckUserLogin()
	{
		if (m_waitingJSToAnswer)
		{
			OnLogin(false);
			return;
		}
		
		DoJSRequest(LOGIN_REQUEST, "LoginCheckResult");
	}

	public void CheckAuthorization()
	{
		if (m_waitingJSToAnswer)
		{
			OnAuthorization(false);
			return;
		}
		
		DoJSRequest(AUTHORIZATION_REQUEST, "AuthorizationCheckResult");
	}
	
	public void RequestTEGId()
	{
		if (m_waitingJSToAnswer)
		{
			OnTEGIdReceived(null);
			return;
		}
		
		// The cookie name is set before the request so the page parameter, the timeout and the
		// simulated answer all see it.
		m_cookieName = TEGID_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "TEGidResult", m_cookieName);
	}
	
	public void RequestAuthId()
	{
		if (m_waitingJSToAnswer)
		{
			OnAuthIdReceived(null);
			return;
		}
		
		m_cookieName = AUTHID_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "AuthIdResult", m_cookieName);
	}
	
	public void RequestAuthPass()
	{
		if (m_waitingJSToAnswer)
		{
			OnAuthPassReceived(null);
			return;
		}
		
		m_cookieName = AUTHPASS_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "AuthPassResult", m_cookieName);
	}

	/// <summary>
	/// Raises the event only if something is subscribed; the same holds for the other event
	/// raisers.
	/// </summary>
	private void OnLogin(bool p_result)
	{
		if(onCheckLogin != null)
		{
			onCheckLogin(p_result);
		}
	}

	private void OnAuthorization(bool p_result)
	{
		if(onCheckAuthorization != null)
		{
			onCheckAuthorization(p_result);
		}
	}
	
	/// <summary>
	/// Also called with null on a timeout or a busy request, which clears any stored TEGid.
	/// </summary>
	private void OnTEGIdReceived(string p_result)
	{
		p_result = ParseJSResult (p_result);
		
		Debug.LogError ("Received TEGid [" + p_result + "] from website.");
		
		// An empty answer is stored as null, so both empty and missing values fail the
		// IsNullOrEmpty checks in IsLogged.
		TEGid = string.IsNullOrEmpty(p_result) ? null : p_result;
		
		if(onTEGIdReceived != null)
		{
			onTEGIdReceived(TEGid);
		}
	}
	
	private void OnAuthIdReceived(string p_result)
	{
		p_result = ParseJSResult (p_result);
		
		// The value itself is masked in the log, unlike the TEGid.
		Debug.LogError ("Received authid [" + (string.IsNullOrEmpty(p_result) ? "<none>" : "<hidden>") + "] from website.");
		
		AUTHid = string.IsNullOrEmpty(p_result) ? null : p_result;
		
		if(onAuthIdReceived != null)
		{
			onAuthIdReceived(AUTHid);
		}
	}
	
	private void OnAuthPassReceived(string p_result)
	{
		p_result = ParseJSResult (p_result);
		
		Debug.LogError ("Received authpass [" + (string.IsNullOrEmpty(p_result) ? "<none>" : "<hidden>") + "] from website.");
		
		AUTHPass = string.IsNullOrEmpty(p_result) ? null : p_result;
		
		if(onAuthPassReceived != null)
		{
			onAuthPassReceived(AUTHPass);
		}
	}
	
	/// <summary>
	/// This returns everything after the first '='. For "TEGid=abc=d" it returns "abc=d", and input
	/// with no '=' is returned unchanged.
	/// </summary>
	private string ParseJSResult (string p_data)
	{
		if (!string.IsNullOrEmpty (p_data))
		{
			string[] data = p_data.Split (new char[] { '=' }, 2);
			
			if (data.Length > 1)
			{
				return data[1];
			}
		}
		
		return p_data;
	}

	/// <summary>
	/// Only the exact text "LOGGED" counts as logged in; any other answer, such as "LOG_FAILED", or
	/// an empty one gives false.
	/// </summary>
	private void LoginCheckResult(string p_result)
	{
		if (!IsResult (LOGIN_REQUEST))
		{
			return;
		}
		
		if (string.IsNullOrEmpty (p_result))
		{
			OnLogin (false);
		}
		else
		{
			// AuthorizationCheckResult below works the same way with "AUTHORIZED".
			OnLogin(p_result.Equals(LOGGED));
		}
	}
	
	private void AuthorizationCheckResult(string p_result)
	{
		if (!IsResult (AUTHORIZATION_REQUEST))
		{
			return;
		}
		
		if (string.IsNullOrEmpty (p_result))
		{
			OnAuthorization (false);
		}
		else
		{
			OnAuthorization(p_result.Equals(AUTHORIZED));
		}
	}
	
	/// <summary>
	/// IsResult checks only that a cookie read was pending, not which cookie, so the callback name
	/// alone decides which value is set.
	/// </summary>
	private void TEGidResult(string p_result)
	{
		if (!IsResult (COOKIE_REQUEST))
		{
			return;
		}
		
		OnTEGIdReceived(p_result);
		
		m_cookieName = string.Empty;
	}
	
	private void AuthIdResult(string p_result)
	{
		if (!IsResult (COOKIE_REQUEST))
		{
			return;
		}
		
		OnAuthIdReceived(p_result);
		
		m_cookieName = string.Empty;
	}
	
	private void AuthPassResult(string p_result)
	{
		if (!IsResult (COOKIE_REQUEST))
		{
			return;
		}
		
		OnAuthPassReceived(p_result);
		
		m_cookieName = string.Empty;
	}
}
