// Stand-in for PlayMaker's PlayMakerFSM: the component that runs a state machine. Awake builds its own
// Fsm from fsmTemplate, Start enters the start state, Update, FixedUpdate and LateUpdate update the
// active state's actions; events before Start are ignored.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	public FsmTemplate fsmTemplate;

	private Fsm m_fsm;

	/// <summary>The FSM's events: the template's declared ones and those its transitions and actions use.</summary>
	public FsmEvent[] FsmEvents
	{
		get { return m_fsm != null ? m_fsm.Events.ToArray() : new FsmEvent[0]; }
	}

	public FsmVariables FsmVariables
	{
		get { return m_fsm != null ? m_fsm.Variables : null; }
	}

	/// <summary>The active state's name; empty before the FSM starts.</summary>
	public string ActiveStateName
	{
		get { return m_fsm != null ? m_fsm.ActiveStateName : string.Empty; }
	}

	public void SendEvent(string p_eventName)
	{
		if (m_fsm != null)
		{
			m_fsm.SendEvent(p_eventName);
		}
	}

	/// <summary>Sends the event by its name, so an FsmEvent of another FSM works here too.</summary>
	public void ChangeState(FsmEvent p_event)
	{
		if (m_fsm != null)
		{
			m_fsm.Event(p_event);
		}
	}

	/// <summary>Replaces the running FSM by a new one built from p_template (the old one's active state
	/// is dropped without OnExit); if the FSM had started, the new one starts at once.</summary>
	public void SetFsmTemplate(FsmTemplate p_template)
	{
		bool restart = m_fsm != null && m_fsm.Started;
		if (m_fsm != null)
		{
			m_fsm.Stop();
			m_fsm = null;
		}
		fsmTemplate = p_template;
		m_fsm = new Fsm(gameObject, p_template);
		if (restart)
		{
			m_fsm.Start();
		}
	}

	private void Awake()
	{
		if (m_fsm == null)
		{
			m_fsm = new Fsm(gameObject, fsmTemplate);
		}
	}

	private void Start()
	{
		if (m_fsm != null)
		{
			m_fsm.Start();
		}
	}

	private void Update()
	{
		if (m_fsm != null)
		{
			m_fsm.Update();
		}
	}

	private void FixedUpdate()
	{
		if (m_fsm != null)
		{
			m_fsm.FixedUpdate();
		}
	}

	private void LateUpdate()
	{
		if (m_fsm != null)
		{
			m_fsm.LateUpdate();
		}
	}
}
