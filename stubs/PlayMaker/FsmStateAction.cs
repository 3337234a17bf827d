// Stand-in for PlayMaker's FsmStateAction: the base of every action of a state; the running Fsm calls
// OnEnter, OnUpdate, OnFixedUpdate, OnLateUpdate and OnExit, and Finish() marks the action done.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		private Fsm m_fsm;
		internal bool m_finished;
		internal bool m_entered;

		/// <summary>The running state machine this action belongs to.</summary>
		public Fsm Fsm
		{
			get { return m_fsm; }
		}

		/// <summary>The GameObject that owns the state machine.</summary>
		public GameObject Owner
		{
			get { return m_fsm.Owner; }
		}

		internal void Init(Fsm p_fsm)
		{
			m_fsm = p_fsm;
		}

		/// <summary>Sets the fields to their defaults; called once, before the template's values are applied.</summary>
		public virtual void Reset()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnFixedUpdate()
		{
		}

		public virtual void OnLateUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		/// <summary>The editor's error check: null means no error. Nothing calls it at run time.</summary>
		public virtual string ErrorCheck()
		{
			return null;
		}

		/// <summary>Marks the action done: it gets no more updates in this entry of its state.</summary>
		public void Finish()
		{
			m_finished = true;
		}
	}
}
