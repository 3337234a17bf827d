/*
 * Connects the match to a SmartFox client as a scene-surviving singleton. Initialize takes the
 * shared connection, registers the extension-response and user-exit listeners and starts
 * TimeManager. After that, Update pumps the client's event queue each frame. Outgoing Send methods
 * wrap an SFSObject in an ExtensionRequest for the last joined room. Incoming extension responses
 * are routed by their cmd string in OnExtensionResponse to handlers that forward to NetworkBall,
 * NetworkTeamUpdate, GameController, GameFlowController or to this class's events. The request and
 * response names are the contract with the server extension and must match it exactly.
 */
using UnityEngine;
using System;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Logging;

public class NetworkManager : MonoBehaviour {
  private bool m_running;
  private static NetworkManager m_instance;

  #region requests
  // Extension Request names
  public static readonly string REQUEST_SEND_TEAM = "sendTeamState";
  public static readonly string REQUEST_SEND_KICK = "sendBallKick";
  public static readonly string REQUEST_SEND_BALL_OWNER = "sendNewOwner";
  public static readonly string REQUEST_SEND_GOAL = "sendGoal";
  public static readonly string REQUEST_SEND_TACKLE = "sendTackle";
  public static readonly string REQUEST_GET_CLOCK = "getClock";
  public static readonly string REQUEST_STATE_WAIT = "waitOpponent";
  public static readonly string REQUEST_SEND_KICKOFF_INPUT = "sendKickoffInput";
  #endregion

  #region responses
  // Extension response cmd params
  public static readonly string RESPONSE_TEAM = "teamState";
  public static readonly string RESPONSE_KICK = "ballKicked";
  public static readonly string RESPONSE_BALL_OWNER = "ballNewOwner";
  public static readonly string RESPONSE_GOAL = "goal";
  public static readonly string RESPONSE_TACKLE = "tackle";
  public static readonly string RESPONSE_CLOCK = "gameClock";
  public static readonly string RESPONSE_STATE_CHANGE = "changeState";
  public static readonly string RESPONSE_STATE_END = "endGame";
  public static readonly string RESPONSE_KICKOFF_INPUT = "kickoffInput";
  public static readonly string RESPONSE_OPPONENT_DISCONECT = "opponentDisconect";
  public static readonly string RESPONSE_GOLDEN_GOAL = "goldenGoal";

  public static readonly string PARAMETER_TIME = "time";
  public static readonly string PARAMETER_LEFTGOALS = "leftGoals";
  public static readonly string PARAMETER_RIGHTGOALS = "rigthGoals";
  public static readonly string PARAMETER_MYGOAL = "myGoal";

  /// <summary>
  /// Raised from HandleGoal with left goals, right goals and the myGoal flag as received.
  /// </summary>
  public event Action<int, int, bool> onGoalResponse;
  public event Action<long> onGameClockResponse;
  public event Action<bool> onKickOffInput;
  #endregion

  #region scores request & response
  public static readonly string REQUEST_GET_SCORES = "getScores";
  public static readonly string RESPONSE_SCORES = "scoresResponse";
  public static readonly string RESPONSE_SCORES_KEY = "scoresArray";
  #endregion


  // Smartfox client instance

  private SmartFox m_smartFox;
  public static NetworkManager Instance {
    get { return m_instance; }
  }
  private bool m_isPlayerOne;
  public bool IsPlayerOne {
    get { return m_isPlayerOne; }
    set { m_isPlayerOne = value; }
  }

  /// <summary>
  /// The first instance becomes the shared one; a later duplicate destroys its own GameObject.
  /// </summary>
  void Awake() {
    if (m_instance == null) {
      m_instance = this;
    } else if (m_instance != this) {
      Destroy(this.gameObject);
    }

    DontDestroyOnLoad(transform.gameObject);
  }
  public void Initialize() {
    // Without a connection it returns before m_running is set, so Update stays idle and
    // TimeManager is not started.
    m_smartFox = SmartFoxConnection.Connection;
    if (m_smartFox == null) {
      return;
    }

    // Listeners are removed before being added, so calling Initialize again does not register the
    // handlers twice.
    m_smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    m_smartFox.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
    SubscribeDelegates();

    // TimeManager only starts sending time requests through this class once its Init has run.
    TimeManager.Instance.Init();
    m_running = true;
  }

  public void OnDestroy() {
    if (m_smartFox == null) {
      return;
    }

    UnsubscribeDelegates();
    if (m_smartFox.IsConnected) {
      m_smartFox.Disconnect();
    }
  }

  // Update is called once per frame
  private void Update() {
    // m_running also keeps Update away from m_smartFox until Initialize has stored a connection.
    if (!m_running) {
      return;
    }

    // Process SmartFoxServer events
    if (m_smartFox.IsConnected) {
      // SmartFox holds its events until ProcessEvents, so the handlers below run from this call on
      // Unity's main thread.
      m_smartFox.ProcessEvents();
    }
  }
  
  private void SubscribeDelegates() {
    // Register callback delegate for extension response
    m_smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    m_smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
  }

  private void UnsubscribeDelegates() {
    if (m_smartFox != null) {
      m_smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
      m_smartFox.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
      // RemoveAllEventListeners clears every listener on the client object, not only the two
      // removed above.
      m_smartFox.RemoveAllEventListeners();
    }
  }

  public void SendGoal() {
    Room room = m_smartFox.LastJoinedRoom;

    // Requests are dropped silently when no room is joined; the other room requests use the same
    // guard.
    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    // The last ExtensionRequest argument selects UDP; this and the other match requests go over
    // TCP.
    ExtensionRequest request = new ExtensionRequest(REQUEST_SEND_GOAL, new SFSObject(), room, false);
    m_smartFox.Send(request);
  }

  public void SendBallKick(SFSObject p_data) {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request = new ExtensionRequest(REQUEST_SEND_KICK, p_data, room, false);
    m_smartFox.Send(request);
  }

  public void SendBallNewOwner(SFSObject p_data) {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request = new ExtensionRequest(REQUEST_SEND_BALL_OWNER, p_data, room, false);
    m_smartFox.Send(request);
  }

  public void SendTeamState(SFSObject p_data) {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request;
    // Team state is the one request sent over UDP, unless the connection is limited to TCP.
    if (SmartFoxConnection.Instance.TCP_Only) {
      request = new ExtensionRequest(REQUEST_SEND_TEAM, p_data, room, false);
    } else {
      request = new ExtensionRequest(REQUEST_SEND_TEAM, p_data, room, true);
    }
    m_smartFox.Send(request);
  }

  public void SendTackle(SFSObject p_data) {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request = new ExtensionRequest(REQUEST_SEND_TACKLE, p_data, room, false);
    m_smartFox.Send(request);
  }

  public void SendWaitingOpponent() {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request = new ExtensionRequest(REQUEST_STATE_WAIT, new SFSObject(), room, false);
    m_smartFox.Send(request);
    Debug.Log("SendWaitingOpponent");
  }

  public void GetGameClock()
  {
  }

  public void GetScoreList() {
    Room room = m_smartFox.LastJoinedRoom;
    // Unlike the match requests, no joined-room check is made before sending.
    ExtensionRequest request = new ExtensionRequest(REQUEST_GET_SCORES, new SFSObject(), room, false);
    m_smartFox.Send(request);
    Debug.Log("GetScoreList");
  }
  public void TimeSyncRequest() {
    if (SmartFoxConnection.Instance.LogedIn) {
      // A request with no room goes to the zone extension. Its reply has cmd "time" and reaches
      // HandleServerTime.
      ExtensionRequest request = new ExtensionRequest("getTime", new SFSObject());
      m_smartFox.Send(request);
    }
  }

  public void SendKickOffInput() {
    Room room = m_smartFox.LastJoinedRoom;

    if (room == null || m_smartFox.JoinedRooms.Count < 1) {
      return;
    }

    ExtensionRequest request = new ExtensionRequest(REQUEST_SEND_KICKOFF_INPUT, new SFSObject(), room, false);
    m_smartFox.Send(request);
  }

  public void LeaveMatch() {
    m_smartFox.Send(new LeaveRoomRequest());
    // The local clock stops right after the leave request is queued, without waiting for the
    // server.
    GameController.Instance.GameClock.StopClock();
  }

  private void OnUserLeaveRoom(BaseEvent dt) {
    // Team updates stop first. If no GameController exists yet, the match is still loading and the
    // flag records the disconnect for later.
    NetworkTeamUpdate.Instance.Stop();
    if (GameController.Instance != null) {
      GameController.Instance.Disconnect(false);
      GameController.Instance.GameClock.StopClock();
    } else {
      GameController.HasDisconnectedOnLoading = true;
    }
    Debug.Log("OnUserLeaveRoom");
  }

  /// <summary>
  /// Same steps as OnUserLeaveRoom, except that the game clock is left running.
  /// </summary>
  private void HandleOpponentDisconect(ISFSObject dt) {
    NetworkTeamUpdate.Instance.Stop();
    if (GameController.Instance != null) {
      GameController.Instance.Disconnect(false);
    } else {
      GameController.HasDisconnectedOnLoading = true;
    }
    Debug.Log("HandleOpponentDisconect");
  }

  private void OnExtensionResponse(BaseEvent evt) {
    try {
      // A missing key or null payload throws here or in a handler and lands in the catch, which
      // only logs, so one bad message does not break event processing.
      String cmd = evt.Params["cmd"].ToString();
      ISFSObject dt = evt.Params["params"] as SFSObject;

      // The cmd is matched in order against the response names, and an unknown cmd is ignored.
      // "time" is the reply to TimeSyncRequest.
      if (cmd == "time") {
        HandleServerTime(dt);
      } else if (cmd == RESPONSE_TEAM) {
        HandleEnemyTeamState(dt);
      } else if (cmd == RESPONSE_KICK) {
        Debug.Log("RESPONSE_KICK arrived");
        HandleBallKick(dt);
      } else if (cmd == RESPONSE_BALL_OWNER) {
        Debug.Log("RESPONSE_BALL_OWNER arrived");
        HandleBallNewOwner(dt);
      } else if (cmd == RESPONSE_GOAL) {
        Debug.Log("RESPONSE_GOAL arrived");
        HandleGoal(dt);
      } else if (cmd == RESPONSE_TACKLE) {
        Debug.Log("RESPONSE_TACKLE arrived");
        HandleTackle(dt);
      } else if (cmd == RESPONSE_STATE_CHANGE) {
        Debug.Log("RESPONSE_STATE_CHANGE arrived");
        HandleStateChange(dt);
      } else if (cmd == RESPONSE_STATE_END) {
        Debug.Log("RESPONSE_STATE_END arrived");
        HandleStateEnd(dt);
      } else if (cmd == RESPONSE_GOLDEN_GOAL) {
        Debug.Log("RESPONSE_GOLDEN_GOAL arrived");
        HandleGoldenGoalStart(dt);
      } else if (cmd == RESPONSE_OPPONENT_DISCONECT) {
        Debug.Log("RESPONSE_OPPONENT_DISCONECT arrived");
        HandleOpponentDisconect(dt);
      } else if (cmd == RESPONSE_CLOCK) {
        HandleGameClock(dt);
      } else if (cmd == RESPONSE_SCORES) {
        Debug.Log("RESPONSE_SCORES arrived");
        HandleScores(dt);
      } else if (cmd == RESPONSE_KICKOFF_INPUT) {
        Debug.Log("RESPONSE_KICKOFF_INPUT arrived");
        HandleKickOffInput(dt);
      }
    } catch (Exception e) {
      Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
    }
  }

  private void HandleServerTime(ISFSObject dt) {
    var serverTime = dt.GetLong(PARAMETER_TIME);
    TimeManager.Instance.Synchronize(serverTime);
  }

  private void HandleEnemyTeamState(ISFSObject dt) {
    NetworkTeamUpdate.Instance.EnemyTeamReceived(dt);
  }

  private void HandleBallKick(ISFSObject dt) {
    // The as-cast gives null when the scene's ball is not a NetworkBall, and the message is then
    // dropped.
    NetworkBall ball = Ball.Instance as NetworkBall;

    if (ball != null) {
      ball.OnBallKicked(dt);
    }
  }

  private void HandleBallNewOwner(ISFSObject dt) {
    NetworkBall ball = Ball.Instance as NetworkBall;

    if (ball != null) {
      ball.OnBallNewOwner(dt);
    }
  }

  /// <summary>
  /// Keys must match the server payload; the three values reach onGoalResponse subscribers
  /// unchanged.
  /// </summary>
  private void HandleGoal(ISFSObject dt) {
    var leftGoals = dt.GetInt(PARAMETER_LEFTGOALS);
    var rightGoals = dt.GetInt(PARAMETER_RIGHTGOALS);
    var myGoal = dt.GetBool(PARAMETER_MYGOAL);

    // An event with no subscribers is null, hence the check before raising it.
    if (onGoalResponse != null) {
      onGoalResponse(leftGoals, rightGoals, myGoal);
    }
  }

  private void HandleTackle(ISFSObject dt) {
    NetworkTeamUpdate.Instance.TackleReceived(dt);
  }

  /// <summary>
  /// The payload is ignored and subscribers always receive true.
  /// </summary>
  private void HandleKickOffInput(ISFSObject dt) {
    if (onKickOffInput != null) {
      onKickOffInput(true);
    }
  }

  private void HandleStateChange(ISFSObject dt) {
    GameController.Instance.ReceiveChangeState();
    Debug.Log("HandleStateChange");
  }

  private void HandleStateEnd(ISFSObject dt) {
    // Team updates stop before the controller ends the game.
    NetworkTeamUpdate.Instance.Stop();
    GameController.Instance.GameEnd();
    Debug.Log("HandleStateEnd");
  }

  private void HandleGoldenGoalStart(ISFSObject dt) {
    GameController.Instance.GoldenGoalStart();
    Debug.Log("HandleGoldenGoalEnter");
  }

  private void HandleGameClock(ISFSObject dt) {
    var gameClock = dt.GetLong("gameTime");
    if (onGameClockResponse != null) {
      onGameClockResponse(gameClock);
    }
  }

  private void HandleScores(ISFSObject dt) {
    ISFSArray scores = dt.GetSFSArray(RESPONSE_SCORES_KEY);
    SFSObject score;
    GameMapper.CountryName country;
    int gamesCount = 0;
    for (int i = 0; i < scores.Size(); i++) {
      // Each element holds a country enum value and its score. Existing ranking entries are
      // overwritten, new ones added, and countries missing from the reply keep their old entries.
      score = (SFSObject)scores.GetElementAt(i);
      country = (GameMapper.CountryName)score.GetInt("country");
      int countryScore = score.GetInt("score");
      if (GameFlowController.Instance.Ranking.ContainsKey(country)) {
        GameFlowController.Instance.Ranking[country] = countryScore;
      } else {
        GameFlowController.Instance.Ranking.Add(country, countryScore);
      }

      gamesCount += countryScore;
    }
    // RankingLoaded is set whenever the ranking has any entry, which includes entries from earlier
    // replies even if this array is empty.
    if (GameFlowController.Instance.Ranking.Count > 0) {
      GameFlowController.Instance.RankingLoaded = true;
    }
    // The total is divided by 4 with integer division: scores 3, 5, 4, 4 give 16/4 = 4, and a
    // total of 10 gives 2. The result is only logged.
    gamesCount = gamesCount / 4;
    Debug.Log("Num Matches: " + gamesCount);
  }

  private void OnConnectionLost(BaseEvent evt) {
    UnsubscribeDelegates();
  }
}
