using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

/// <summary>
/// Online matchmaking: connects to the chosen region, asks the server for an opponent with the
/// player's country, team and captain, and starts the match once the server has put both players in
/// a room; player one plays the left team.
/// </summary>
public class MatchmakingScreenController : CopatoonScreen
{
	public const string REQUEST_FIND_MATCH = "findMatch";
	public const string RESPONSE_MATCH_FOUND = "matchFound";

	public int Region;

	private bool m_searching;
	private bool m_requested;

	public override void Show()
	{
		base.Show();
		m_searching = true;
		m_requested = false;
		// Without the regions (their look-up failed) there is no server to ask: the search waits.
		if (SmartFoxConnection.Instance.NetworkRegions != null)
		{
			SmartFoxConnection.Instance.SetRegion(Region);
		}
		SmartFoxConnection.Instance.StartConnection();
	}

	void Update()
	{
		if (!m_searching || m_requested || !SmartFoxConnection.Instance.LogedIn)
		{
			return;
		}
		m_requested = true;
		SmartFox connection = SmartFoxConnection.Connection;
		connection.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnMatchFound);
		connection.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);

		GameFlowController.TeamMatchInfo player = GameFlowController.Instance.PlayerTeam;
		SFSObject data = new SFSObject();
		data.PutInt("country", (int)player.Country);
		data.PutInt("team", (int)player.Team);
		data.PutInt("captain", (int)player.Captain);
		connection.Send(new ExtensionRequest(REQUEST_FIND_MATCH, data));
	}

	private void OnMatchFound(BaseEvent p_event)
	{
		if (!RESPONSE_MATCH_FOUND.Equals(p_event.Params["cmd"]))
		{
			return;
		}
		ISFSObject opponent = (ISFSObject)p_event.Params["params"];
		GameFlowController.Instance.SetOpponentTeam((GameMapper.TeamName)opponent.GetInt("team"), (GameMapper.CountryName)opponent.GetInt("country"), (GameMapper.CharacterName)opponent.GetInt("captain"));
	}

	private void OnRoomJoin(BaseEvent p_event)
	{
		StopSearching();
		NetworkManager.Instance.IsPlayerOne = SmartFoxConnection.Connection.MySelf.PlayerId == 1;
		GameFlowController.Instance.PlayerIsLeftTeam = NetworkManager.Instance.IsPlayerOne;
		GameFlowController.Instance.StartMatch();
	}

	public void HandleCancelButton()
	{
		StopSearching();
		SmartFoxConnection.Instance.LogOut();
		ShowPreviousScreen();
	}

	public override void HandleAndroidBackButton()
	{
		HandleCancelButton();
	}

	private void StopSearching()
	{
		m_searching = false;
		if (SmartFoxConnection.Connection != null)
		{
			SmartFoxConnection.Connection.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnMatchFound);
			SmartFoxConnection.Connection.RemoveEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
		}
	}
}
