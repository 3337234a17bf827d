/*
 * Finds a game server and keeps a single client session with it. On start, a coroutine downloads
 * the region list as name and pid pairs. StartConnection then asks the director service for an
 * address, zone, protocol and latency limit for the chosen pid, and on success Connect builds a
 * fresh client and connects. The connection callback sends a login; a successful login opens UDP
 * unless the server asked for TCP only, then initializes the network manager. Update pumps the
 * client's queued events, so every callback runs from within Update.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;

public class SmartFoxConnection : MonoBehaviour
{
	/// <summary>
	/// Used two ways: as the shape of the downloaded data object, whose regions map names to pids,
	/// and as one flattened entry holding only Name and Pid.
	/// </summary>
	public class ServerRegions
	{
		public string Name;
		public string Pid;
		public Dictionary<string, string> regions;
		public int version;
	}
	
	public enum ServerAdress
	{
		Local,
		Branevia,
		Amazon
	}
	
	/// <summary>
	/// Set by a successful login and cleared by connection loss, logout or a login error.
	/// </summary>
	private bool m_isLoged = false;
	/// <summary>
	/// Set once the director has answered with a full config; Connect and the event pump in Update
	/// do nothing until then.
	/// </summary>
	private bool m_serverSelected = false;
	
	private List<ServerRegions> m_networkRegions = null;
	
	public List<ServerRegions> NetworkRegions
	{
		get{return m_networkRegions;}
	}
	
	public bool LogedIn
	{
		get{return m_isLoged;}
	}
	
	private static SmartFoxConnection m_instance = null;
	
	public static SmartFoxConnection Instance
	{
		get{return m_instance;}
	}
	
	private static SmartFox m_smartFox = null;
	
	public static SmartFox Connection
	{
		get{return m_smartFox;}
	}
	
	public static bool IsInitialized
	{
		get{return m_smartFox != null;}
	}
	
	public string DirectorServerAdress = "www.games.example/games-director";
	public string RegionsServerAdress = "www.games.example/papi-sss/v2/config/sss";
	
	/// <summary>
	/// Default value until a director response supplies maxLatency.
	/// </summary>
	private int m_maxLatency = 999;
	
	/// <summary>
	/// Set from the director's protocol field and forced on when UDP setup fails; while true, no
	/// UDP setup is attempted after login.
	/// </summary>
	private bool m_tcp_only = false;
	public bool TCP_Only
	{
		get{return m_tcp_only;}
	}
	
	private string m_smartfoxAddress;
	private string m_smartfoxZone;
	/// <summary>
	/// The same port is used for the TCP connect and for the UDP setup.
	/// </summary>
	private int m_smartfoxPort = 9933;
	
	/// <summary>
	/// Null until a region is loaded or set; GetSmartFoxServer looks up the saved region only while
	/// this is null.
	/// </summary>
	private string m_serverPid = null;
	
	/// <summary>
	/// Max latency tolerance for the server
	/// </summary>
	public int MaxLatency
	{
		get{return m_maxLatency;}
	}
	
	private string username = string.Empty;
	private string password = string.Empty;

	// Output labels
	private string loginErrorMessage = string.Empty;
	private string serverConnectionStatusMessage = string.Empty;
	
	/// <summary>
	/// This method is called when the application initializes. 
	/// </summary>
	private void Awake()
	{
		// Only the first instance is kept as the shared one; a later copy destroys its own object.
		if(m_instance == null)
		{
			m_instance = this;
		}
		else if(m_instance != this)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(transform.gameObject);
	}
	
	/// <summary>
	/// This method is called when the game start, after all the awake methods are called.
	/// </summary>
	private void Start ()
	{
		StartCoroutine("GetLiveRegions");
	}
	
	/// <summary>
	/// Event that is called when the application exits. This is used to properly disconnect
	/// from the server.
	/// For web player this is unnecessary since the socket connection is an HTML socket, which automatically
	/// disconnects when exiting the page (if a disconnect signal is not sent).
	/// </summary>
	public void OnApplicationQuit()
	{
		// Listeners are removed before disconnecting, so none of this class's callbacks run for
		// the disconnect.
		if(m_smartFox == null)
		{
			return;
		}
		
		m_smartFox.RemoveAllEventListeners();	
		if (m_smartFox.IsConnected)
		{
			m_smartFox.Disconnect();
		}
	}
	
	public void StartConnection()
	{
		StartCoroutine("GetSmartFoxServer");
	}
	
	/// <summary>
	/// Logout requests sends a request to the server to end the game session.
	/// </summary>
	public void LogOut()
	{
		if(m_smartFox != null && m_smartFox.IsConnected)
		{
			// Clearing the selection also stops Update from pumping events, so StartConnection is
			// needed to pick a server again.
			m_smartFox.Send(new LogoutRequest());
			m_serverSelected = false;
		}
	}
	
	/// <summary>
	/// Connect this instance to a server specified by the critirion of the Server Director.
	/// </summary>
	private void Connect()
	{
		if(m_serverSelected == false)
		{
			return;
		}
		
		// The earlier client is detached and disconnected first, so its callbacks cannot reach
		// this object once it is replaced.
		if(m_smartFox != null)
		{
			RemoveListeners();
			if(m_smartFox.IsConnected)
			{
				m_smartFox.Disconnect();
			}
		}
		
		// Each call makes a new client, so every Connect starts a fresh session.
		m_smartFox = new SmartFox();
		
		// Register callback delegates
		m_smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		m_smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		m_smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
		m_smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		m_smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		m_smartFox.AddEventListener(SFSEvent.UDP_INIT, OnUdpInit);
			
		m_smartFox.AddLogListener(LogLevel.DEBUG, OnDebugMessage);
		m_smartFox.AddLogListener(LogLevel.INFO, OnDebugInfo);
		m_smartFox.AddLogListener(LogLevel.WARN, OnDebugWarning);
		
		if(m_smartFox.IsConnected == false)
		{
			// The outcome arrives through OnConnection once Update processes events.
			m_smartFox.Connect(m_smartfoxAddress, m_smartfoxPort);
		}

	}
	
	/// <summary>
	/// This code is some needed cleanup, since the SmartFoxServer object is
	/// not destroyed as the instance of this class is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		RemoveListeners();
	}
	
	/// <summary>
	/// This removes all the listeners from the smartfox server object.
	/// </summary>
	private void RemoveListeners()
	{
		if(m_smartFox != null)
		{
			m_smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			m_smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			m_smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			m_smartFox.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			m_smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
			m_smartFox.RemoveEventListener(SFSEvent.UDP_INIT, OnUdpInit);
		}
	}
	
	/// <summary>
	/// This handles all network communication
	/// </summary>
	private void Update()
	{
		// Events queue inside the client and are dispatched only here, so no callback runs before
		// a server is selected and a client exists.
		if(m_serverSelected == false || m_smartFox == null)
		{
			return;
		}
		m_smartFox.ProcessEvents();
	}
	
	/// <summary>
	/// This requests a login given the below criterion to the server.
	/// </summary>
	private void SendLogingRequest()
	{
		// When the session has dropped, this reconnects instead, and the new connection's callback
		// returns here to log in.
		if(m_smartFox.IsConnected == false)
		{
			Connect();
			return;
		}
		
		Debug.Log("Sending login request");
		// The username is the local time as text, so it changes from one login to the next as time
		// advances.
		username = TimeManager.LocalTime.ToString();
		m_smartFox.Send(new LoginRequest(username, password, m_smartfoxZone));
	}
	
	/// <summary>
	/// This callback is invoked when the server responds to the connection attempt.
	/// </summary>
	/// <param name="evt"></param>
	public void OnConnection(BaseEvent evt)
	{
		// The event carries a success flag and an error message; only success goes on to the login
		// request.
		bool success = (bool)evt.Params["success"];
		string error = (string)evt.Params["errorMessage"];
  		Debug.Log("On Connection callback got: " + success + " (error : <" + error + ">)");
		
		if (success)
		{
			serverConnectionStatusMessage = "Connection successful!";
			SendLogingRequest();
		}
		else
		{
			serverConnectionStatusMessage = "Can't connect to server!";
		}
		
		Debug.Log(serverConnectionStatusMessage);
	}
	
	/// <summary>
	/// This is called when the connection to the server is closed.
	/// </summary>
	/// <param name="evt"></param>
	public void OnConnectionLost(BaseEvent evt)
	{
		Debug.Log("OnConnectionLost");
		
		serverConnectionStatusMessage = "Connection lost; reason: " + (string)evt.Params["reason"];
		Debug.Log(serverConnectionStatusMessage);
		m_isLoged = false;
	}
	
	/// <summary>
	/// Some master scripts need to know when a login happens to trigger subsequent requests.
	/// There is also a udp connection made on this event as well.
	/// </summary>
	/// <param name="evt">successful/unsuccessful login signal object</param>
	public void OnLogin(BaseEvent evt)
	{	
		// Only an explicit false success flag counts as failure; an event without the flag is
		// handled as a successful login.
		if(evt.Params.Contains("success") && ((bool)evt.Params["success"]) == false)
		{
			Debug.Log("Login error: " + loginErrorMessage);
			m_isLoged = false;
		}
		else
		{
			if(m_tcp_only == false)
			{
				// UDP setup reports back through OnUdpInit, which may switch to TCP only.
				m_smartFox.InitUDP(m_smartfoxAddress, m_smartfoxPort);
			}
			
			Debug.Log("Logged in successfully");
			m_isLoged = true;
			NetworkManager.Instance.Initialize();
			NetworkManager.Instance.GetScoreList();
		}
	}
	
	/// <summary>
	/// This function is called when the udp connection has been initialized.
	/// </summary>
	/// <param name="evt">UDP signal object.</param>
	public void OnUdpInit(BaseEvent evt)
	{
		
		// A failed UDP setup turns on TCP only, so later logins skip UDP.
		if(evt.Params.Contains("success") && ((bool)evt.Params["success"]) == false)
		{
			Debug.Log("UDP error: " + loginErrorMessage);
			m_tcp_only = true;
			return;
		}
		
		Debug.Log("UDP ok");
		
		m_tcp_only = false;
	}
	
	/// <summary>
	/// This is called if the login is unsuccessful callback.
	/// </summary>
	/// <param name="evt">login error event object.</param>
	public void OnLoginError(BaseEvent evt)
	{
		Debug.Log("Login error: " + (string)evt.Params["errorMessage"]);
		m_isLoged = false;
	}
	
	/// <summary>
	/// This is called when the user logs out.
	/// </summary>
	/// <param name="evt"></param>
	private void OnLogout(BaseEvent evt)
	{
		Debug.Log("OnLogout");
		m_isLoged = false;
	}
	
	/// <summary>
	/// Event for log messages
	/// </summary>
	/// <param name="evt"></param>
	public void OnDebugMessage(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		Debug.Log("[SFS DEBUG] " + message);
	}
	
	/// <summary>
	/// Event handler that notifies us of log messages
	/// </summary>
	/// <param name="evt"></param>
	public void OnDebugInfo(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		Debug.Log("[SFS INFO] " + message);
	}
	
	/// <summary>
	/// Event handler that notifies us of log messages
	/// </summary>
	/// <param name="evt"></param>
	public void OnDebugWarning(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		Debug.Log("[SFS WARNING] " + message);
	}
	
	/// <summary>
	/// Starts a request to the server director to get the zone and address of a server.
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetSmartFoxServer()
	{	
		// Regions must have downloaded first; otherwise the coroutine ends and no connection is
		// tried.
		if(m_networkRegions == null)
		{
			yield break;
		}
		
		// Without a chosen pid, the region saved in the profile is matched by name; if none
		// matches, the pid stays null.
		if(m_serverPid == null)
		{
			LoadSavedRegion();
		}
		
		string serverDirector_url = "http://" + DirectorServerAdress + "/services/" + m_serverPid + "/cascade";
		 
		WWW download = new WWW(serverDirector_url);
		yield return download;
		if (download.error != null)
		{
			print ("Error downloading: " + download.error);
		}
		else
		{
			try
			{
				Debug.Log(download.text);
				JsonData data = JsonMapper.ToObject(download.text);
				// The address is stored even if the config is absent, but the server is selected
				// and connected only with a complete config.
				if(data["ip"] != null)
				{
					m_smartfoxAddress = data["ip"].ToString();

					if(data["config"] != null)
					{
						m_smartfoxZone = data["config"]["zone"].ToString();
						string protocol = data["config"]["protocol"].ToString();
						// Only the exact text tcp means TCP only; any other protocol lets a login
						// try UDP.
						if(protocol.Equals("tcp"))
						{
							m_tcp_only = true;
						}
						else
						{
							m_tcp_only = false;
						}
						
						// int.Parse throws on a non-numeric value, and the catch below turns that
						// into a log line with no connection.
						m_maxLatency = int.Parse(data["config"]["maxLatency"].ToString());
						m_serverSelected = true;
						Connect();	
					}
				}
			}
			catch (Exception e)
			{
				Debug.Log("Failed to parse smartfox server information: " + e.Message);
				// we couldn't find everything we needed, so do nothing
				
				yield break;
			}
		}
	}
	
	private IEnumerator GetLiveRegions()
	{	
		string regions_url = "http://" + RegionsServerAdress;
		 
		WWW download = new WWW(regions_url);
		
		yield return download;
		if (download.error != null)
		{
			print ("Error downloading: " + download.error);
		}
		else
		{
			try
			{
				Debug.Log("GetLiveRegions:");
				Debug.Log(download.text);
				// The list is replaced before parsing, so a parse failure leaves it empty rather
				// than null, and GetRegions then returns an empty list.
				m_networkRegions = new List<ServerRegions>();
				
				JsonData data = JsonMapper.ToObject(download.text);
				// Only the data object's regions map is used; each name and pid pair becomes its
				// own entry, in the map's enumeration order.
				ServerRegions t_regions = JsonMapper.ToObject<ServerRegions>(data["data"].ToJson());
				foreach (KeyValuePair<string,string> entry in t_regions.regions)
				{
					Debug.Log("key " + entry.Key);
					Debug.Log("values " + entry.Value);
					
					ServerRegions t_region = new ServerRegions();
					t_region.Pid = entry.Value.ToString();
					t_region.Name = entry.Key.ToString();
					m_networkRegions.Add(t_region);
				}
			}
			
			catch (Exception e)
			{
				Debug.Log("Failed to parse server regions information: " + e.Message);
			}
		}
	}
	
	private void ReadRegionFromLocalFile()
	{
		m_serverSelected = true;
	}
	
	/// <summary>
	/// Reads the last saved region in the local profile file and sets the smartfox region to it.
	/// </summary>
	private void LoadSavedRegion()
	{
		if(m_networkRegions == null)
		{
			return;
		}
		
		// The first region whose name equals the profile's saved region wins.
		for(int t_r = 0; t_r < m_networkRegions.Count; t_r++)
		{
			if(m_networkRegions[t_r].Name.Equals(GameProfileController.Instance.Region))
			{
				m_serverPid = m_networkRegions[t_r].Pid;
				break;
			}
		}
	}
	
	/// <summary>
	/// Saves the region in the profile settings of the game.
	/// </summary>
	/// <param name="p_region">The region PID for the new server region of choice.</param>
	public void SetRegion(int p_region)
	{
		// The index follows the order GetRegions returns. The regions must be loaded and the index
		// in range, or the list access throws.
		m_serverPid = m_networkRegions[p_region].Pid;
		GameProfileController.Instance.Region = m_networkRegions[p_region].Name;
		GameProfileController.Instance.SaveProfile();
	}
	
	/// <summary>
	/// Fetches all the region names on the server.
	/// </summary>
	/// <returns>A list of strings with all the region names on the server.</returns>
	public List<string> GetRegions()
	{
		// Null means the regions have not arrived yet or were reset, so callers must check before
		// indexing.
		if(m_networkRegions == null)
		{
			return null;
		}
		
		List<string> t_list = new List<string>();		
		for(int t_r = 0; t_r < m_networkRegions.Count; t_r++)
		{			
			t_list.Add(m_networkRegions[t_r].Name);
		}
		
		return t_list;
	}
	
	/// <summary>
	/// Resets the region settings and redownloads live regions.
	/// </summary>
	public void ResetRegions()
	{
		if(m_networkRegions != null)
		{
			m_networkRegions.Clear();
			m_networkRegions = null;
		}
		
		// The pid becomes empty rather than null, so GetSmartFoxServer will not fall back to the
		// saved region; the pid has to come from SetRegion.
		m_serverPid = string.Empty;
		GameProfileController.Instance.Region = string.Empty;
		// The download runs again as a coroutine, and GetRegions returns null until it finishes.
		StartCoroutine("GetLiveRegions");
	}
}
