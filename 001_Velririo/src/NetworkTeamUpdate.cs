/*
 * Keeps the two teams in step over the network. SetTeams must run first: it sizes the per-player
 * state arrays and adds an interpolation component to every opponent, keyed by player ID. While
 * active, Update samples the local team's transforms and physics on a fixed period and sends them
 * as one message with a shared timestamp. It also reports tackles landed on opponents. Opponent
 * states and tackles arrive through EnemyTeamReceived and TackleReceived, which feed the
 * interpolation components and the game controller.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

public class NetworkTeamUpdate : MonoBehaviour
{
	public static NetworkTeamUpdate Instance
	{
		get{return m_instance;}
	}
	
	private static NetworkTeamUpdate m_instance = null;
	
	private long m_lastLocalTimeStamp;
	
	private PlayerState[] m_localTeamState;
	private PlayerState[] m_opponentTeamState;

	private bool m_isActive = false;
	private Team m_localTeam = null;
	private Team m_opponentTeam = null;

	private Dictionary<TeamPlayer.IDs, NetworkPlayerInterpolation> m_playerInterpolation;

	private float m_period = 0.08f;
	/// <summary>
	/// Starts at float.MaxValue so the first active frame sends at once.
	/// </summary>
	private float m_lastRequestTime = float.MaxValue;
	
	/// <summary>
	/// Opponent states stamped earlier than this stop interpolation; at the default every timestamp
	/// is smaller, so nothing interpolates until this is lowered.
	/// </summary>
	public long LastSyncronizedTime = long.MaxValue;
	
	/// <summary>
	/// The period of the network update in seconds.
	/// </summary>
	public float Period
	{
		get{return m_period;}
	}
	
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		// The first instance becomes the shared one; any later copy destroys its own object.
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
	/// This function is called when the object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		m_isActive = false;
		ResetListeners();
	}
	
	/// <summary>
	/// Seconds between sends: 0.12 on mobile connections, 0.08 otherwise.
	/// </summary>
	public void SetMobileConnection(bool p_isMobile)
	{
		if(p_isMobile == true)
		{
			m_period = 0.12f;
		}
		else
		{
			m_period = 0.08f;
		}
	}
	
	public void ResetListeners()
	{
		
	}
	
	public void Stop()
	{
		m_isActive = false;
		// Stop freezes every opponent's interpolation. Resume only sets the flag, so interpolation
		// restarts per player when that player's next accepted state arrives.
		if(m_playerInterpolation != null)
		{
			// Remove interpolation from opponent players 
			foreach(NetworkPlayerInterpolation t_interpolation in m_playerInterpolation.Values)
			{
				// stop interpolation
				t_interpolation.RunInterpolation(false);
			}
		}
	}
	
	public void Resume()
	{
		m_isActive = true;
	}
	
	public void SetTeams(Team p_localTeam, Team p_networkTeam)
	{
		m_localTeam = p_localTeam;
		
		// Local team has no network interpolation or extrapolation
		m_localTeamState = new PlayerState[m_localTeam.Members.Count];
		for(int t_p = 0; t_p < m_localTeamState.Length; t_p++)
		{
			m_localTeamState[t_p] = new PlayerState();	
		}
		
		// Dictionary.Add throws on a repeated key, so opponent IDs must be unique; calling
		// SetTeams again rebuilds the map and the state arrays.
		m_playerInterpolation = new Dictionary<TeamPlayer.IDs, NetworkPlayerInterpolation>();
		
		m_opponentTeam = p_networkTeam;
		int t_numPlayers = m_opponentTeam.Members.Count;
		m_opponentTeamState = new PlayerState[t_numPlayers];
		for(int t_p = 0; t_p < t_numPlayers; t_p++)
		{
			m_opponentTeamState[t_p] = new PlayerState();
			m_opponentTeamState[t_p].ID = m_opponentTeam.Members[t_p].ID;
			
			// Attach interpolation component to opponent's players
			// Attach interpolation to opponent players only
			m_opponentTeam.Members[t_p].gameObject.AddComponent<NetworkPlayerInterpolation>();
			m_playerInterpolation.Add(m_opponentTeam.Members[t_p].ID, m_opponentTeam.Members[t_p].GetComponent<NetworkPlayerInterpolation>());
			
			// Disable collider from goal keepers
			if(m_opponentTeam.Members[t_p].IsGoalKeeper == true)
			{
				m_opponentTeam.Members[t_p].collider.enabled = false;	
			}
		}
	}
		
	public void Update()
	{
		if(m_isActive == false)
		{
			return;
		}
		
		// Time accumulates in seconds. At 60 frames per second the counter first exceeds 0.08 on
		// the sixth frame after a reset, so a packet goes out about every 0.1 s.
		if (m_lastRequestTime > m_period)
		{
			m_lastRequestTime = 0.0f;

			UpdateLocalTeamState();
			SendLocalTeamState();
		
	
			CheckReceiveTackle();
		}
		else
		{
			m_lastRequestTime += Time.deltaTime;
		}
	}
	
	private void CheckReceiveTackle()
	{
		// Each opponent marked as tackled is recovered locally, and the tackle is reported
		// together with the ID of the player who made it.
		for(int t_p = 0; t_p < m_opponentTeam.Members.Count; t_p++)
		{
			if(m_opponentTeam.Members[t_p].WasTackled() == true)
			{
				m_opponentTeam.Members[t_p].RecoverFromTackle();
				
				SendTackle(m_opponentTeam.Members[t_p].ID, m_opponentTeam.Members[t_p].PlayerTackling);
			}
		}
	}
	
	private void UpdateLocalTeamState()
	{	
		// Relies on Members and the state array sharing index order and length, as SetTeams set
		// them up.
		for(int t_p = 0; t_p < m_localTeamState.Length; t_p++)
		{
			m_localTeamState[t_p].Position = m_localTeam.Members[t_p].transform.position;
			m_localTeamState[t_p].Velocity = m_localTeam.Members[t_p].transform.rigidbody.velocity;
			m_localTeamState[t_p].Rotation = m_localTeam.Members[t_p].transform.rotation;
			m_localTeamState[t_p].ID = m_localTeam.Members[t_p].ID;
			m_localTeamState[t_p].HasBall = m_localTeam.Members[t_p].IsBallOwner;
			m_localTeamState[t_p].State = m_localTeam.Members[t_p].CurrentStateValue;
		}
	}
	
	private void UpdateOpponentTeamState(PlayerState[] p_newNetworkTeamState)
	{		
		m_opponentTeamState = p_newNetworkTeamState;
	
		TeamPlayer.IDs t_playerID;
		NetworkPlayerInterpolation t_interpolation;
		for(int t_p = 0; t_p < m_opponentTeamState.Length; t_p++)
		{
			t_playerID = m_opponentTeamState[t_p].ID;
			if(m_playerInterpolation.TryGetValue(t_playerID, out t_interpolation) == false)
			{
				continue;
			}
			
			// Older states switch the player's interpolation off and are not buffered; newer ones
			// switch it on, are buffered, and also set the player's state value.
			if(m_opponentTeamState[t_p].TimeStamp < LastSyncronizedTime)
			{
				// stop interpolation
				t_interpolation.RunInterpolation(false);
			}
			else
			{
				// run interpolation
				t_interpolation.RunInterpolation(true);
				t_interpolation.ReceivedTransform(m_opponentTeamState[t_p]);
				GameController.Instance.GetPlayerByID(t_playerID).CurrentStateValue = m_opponentTeamState[t_p].State;
			}
		}
	}
	
	private void SendTackle(TeamPlayer.IDs p_playerId, TeamPlayer.IDs p_playerTackling)
	{
		// Send tackle request
		SFSObject t_obj = new SFSObject();
		t_obj.PutInt("playerTackled", (int)p_playerId);
		
		TeamPlayer t_playerTackling = GameController.Instance.GetPlayerByID(p_playerTackling);
		// Only the tackler's direction is sent: the velocity is normalized to unit length first.
		t_obj.PutFloat("x", t_playerTackling.rigidbody.velocity.normalized.x);
		t_obj.PutFloat("y", t_playerTackling.rigidbody.velocity.normalized.y);
		t_obj.PutFloat("z", t_playerTackling.rigidbody.velocity.normalized.z);
		
		NetworkManager.Instance.SendTackle(t_obj);
		Debug.Log("SendTackle: " + p_playerId.ToString());
	}
	
	public void TackleReceived(ISFSObject p_data)
	{
		int t_playerId = p_data.GetInt("playerTackled");
		
		float t_x = p_data.GetFloat("x");
		float t_y = p_data.GetFloat("y");
		float t_z = p_data.GetFloat("z");
		Vector3 t_tacklingVelocity = new Vector3(t_x, t_y, t_z);
		TeamPlayer.IDs t_playerID = (TeamPlayer.IDs)t_playerId;
		Debug.Log("TackleReceived: " + t_playerID.ToString());
		
		TeamPlayer t_playerTackled = GameController.Instance.GetPlayerByID((TeamPlayer.IDs)t_playerId);
		t_playerTackled.ReceiveTackle();
		
		// The ball is released only when the tackled player holds it. The negated tackle direction
		// scaled by 10 is passed as the first argument, so a direction of (1,0,0) gives (-10,0,0),
		// and the team states are then refreshed.
		if(t_playerTackled.IsBallOwner == true)
		{
			Ball.Instance.Release(-t_tacklingVelocity*10, Ball.Instance.transform.position, TimeManager.CurrentTime, true);
			GameController.Instance.UpdateTeamStates(null);
		}
	}
	
	private void SendLocalTeamState()
	{	
		SFSObject t_obj = new SFSObject();
		
		// Network time must not run backwards between sends; if it has, this send is skipped, so
		// receivers never get an older stamp after a newer one.
		if(TimeManager.Instance.NetworkTime < m_lastLocalTimeStamp)
		{
			Debug.Log("Package not send");
			long t_dif = m_lastLocalTimeStamp - TimeManager.Instance.NetworkTime;
			Debug.Log("Dif = " + t_dif);
			return;
		}
		
		m_lastLocalTimeStamp = TimeManager.Instance.NetworkTime;
		
		t_obj.PutInt("selectedPlayer", (int)GameController.Instance.SelectedPlayer.ID);
		t_obj.PutInt("numPlayers", m_localTeamState.Length);
		
		// All players share one timestamp and are stored under their index as text, "0" to "n-1",
		// which EnemyTeamReceived reads back the same way.
		for (int i = 0; i < m_localTeamState.Length; i++)
		{
			m_localTeamState[i].TimeStamp = m_lastLocalTimeStamp;
			ByteArray t_player = new ByteArray();
			t_player.Bytes = m_localTeamState[i].Pack();
			t_obj.PutByteArray(i.ToString(), t_player); 
		}
		
		NetworkManager.Instance.SendTeamState(t_obj);
	}
	
	public void EnemyTeamReceived(ISFSObject p_data)
	{
		if(m_isActive == false)
		{
			return;
		}
		
		int t_numPlayers = p_data.GetInt("numPlayers");
		// The count must lie between zero and the opponent team size; anything else, or a call
		// before SetTeams, drops the message.
		if(m_opponentTeam == null || t_numPlayers < 0 || t_numPlayers > m_opponentTeam.Members.Count)
		{
			return;
		}
		
		TeamPlayer t_selectedPlayer = GameController.Instance.GetPlayerByID((TeamPlayer.IDs)p_data.GetInt("selectedPlayer"));
			
		PlayerState[] t_state = new PlayerState[t_numPlayers];
		for (int i = 0; i < t_numPlayers; i++)
		{
			ByteArray t_player = p_data.GetByteArray(i.ToString());
			// A missing player entry drops the whole message, so neither the selected opponent nor
			// any player state changes.
			if(t_player == null)
			{
				return;
			}
			t_state[i] = new PlayerState(t_player.Bytes);
		}
		
		GameController.Instance.ChangeSelectedOpponent(t_selectedPlayer);
		UpdateOpponentTeamState(t_state);
	}
}
