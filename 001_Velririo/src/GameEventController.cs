using UnityEngine;
using System.Collections.Generic;
using AnimationOrTween;
using Velririo.Prototype;

/// <summary>
/// GameEventCount must stay last so it equals the number of event types.
/// </summary>
public enum GameEventType
{
    None = 0,

    MatchStarted,
    MatchFinished,
    MatchWon,
    MatchLost,
    GoalScored,
    TackleOponent,
    PerfectMatchWon,
    FinishSinglePlayerMode,

    AchievementUnlocked,
    
    /* ---- ADICIONE OU REMOVA EVENTOS AQUI ---- */

    /* ---------------- ADD|REMOVE -------------- */
    All,
    GameEventCount
}

public enum FieldColliderChoice
{
	None = 0,
	
	Field,
	LefftGoalArea,
	RightGoalArea,
	LeftPenaltyArea,
	RightPenaltyArea,
	LeftGoal,
	RightGoal,
}

public enum TeamPlayerEvent
{
	None = 0,
	
	KickPress,
	KickRelease,
	MovePress,
	MoveRelease,
	PassPress,
	ReceiveTackle,
	TacklePress,
}

/// <summary>
/// Game-wide events: objects register a method by name for an event type, and each FireEvent sends
/// that method the event's parameters (object[]) by SendMessage. Listeners registered for All get
/// every event.
/// </summary>
public static class GameEventController
{
	private static Dictionary<GameEventType, List<KeyValuePair<GameObject, string>>> m_listeners = new Dictionary<GameEventType, List<KeyValuePair<GameObject, string>>>();

	public static void RegisterForEvent(GameObject p_listener, GameEventType p_event, string p_method)
	{
		if (!m_listeners.ContainsKey(p_event))
		{
			m_listeners[p_event] = new List<KeyValuePair<GameObject, string>>();
		}
		m_listeners[p_event].Add(new KeyValuePair<GameObject, string>(p_listener, p_method));
	}

	public static void FireEvent(GameEventType p_event, params object[] p_params)
	{
		Send(p_event, p_params);
		Send(GameEventType.All, p_params);
	}

	private static void Send(GameEventType p_event, object[] p_params)
	{
		List<KeyValuePair<GameObject, string>> listeners;
		if (!m_listeners.TryGetValue(p_event, out listeners))
		{
			return;
		}
		// Destroyed listeners are dropped; the copy lets a listener register while being called.
		listeners.RemoveAll(delegate(KeyValuePair<GameObject, string> l) { return l.Key == null; });
		foreach (KeyValuePair<GameObject, string> listener in listeners.ToArray())
		{
			listener.Key.SendMessage(listener.Value, p_params, SendMessageOptions.DontRequireReceiver);
		}
	}
}
