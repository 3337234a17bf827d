/*
 * A generic state machine for an owner object: states get the owner and the machine at
 * construction, and transitions are either queued with SetNextState or forced with SetState.
 * Update applies a queued transition, runs the current state unless paused, then applies any
 * transition queued during that run, so the initial state is entered on the first Update.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
 

public class SelvarexFsm<T> 
{
	
	public T Owner{ get; protected set; }
	
	public StateBase CurrentState{get; protected set;}
	public StateBase PreviousState{get; protected set;}
	public StateBase NextState{get; protected set;}
	
	private bool _pause;
	
	public SelvarexFsm(T owner, StateBase[] states, StateBase initialState)
	{
		this.Owner = owner;
		
		foreach (StateBase state in states)
		{
			// Only states in this array are initialised; any other state handed in later has no
			// owner or machine.
			state.Init(this.Owner, this);
		}
		
		this.NextState = initialState;
		this.PreviousState = null;
		this.CurrentState = null;
		
		_pause = false;
	}
	
	public void Update()
	{
		ChangeState();

		if (CurrentState != null
		    && _pause == false)
		{
			CurrentState.Update();
		}
		
		ChangeState();
	}
	
	public void ChangeState()
	{
		if (NextState == null)
		{
			return;
		}
		
		PreviousState = CurrentState;
		if (CurrentState != null)
		{
			// The old state exits before the new one enters, and PreviousState records it even
			// when it is null.
			CurrentState.OnExitState();
		}
		
		CurrentState = NextState;
		CurrentState.OnEnterState();
		
		NextState = null;
	}
	
	public void SetState(StateBase state)
	{
		PreviousState = CurrentState;
		if (CurrentState != null)
		{
			CurrentState.OnExitState();
		}
		
		CurrentState = state;
		CurrentState.OnEnterState();
		
		NextState = null;
	}
	
	public void SetNextState(StateBase state)
	{
		NextState = state;
	}

	public void Pause()
	{
		_pause = true;
	}
	
	public void Resume()
	{
		_pause = false;
	}
	
	public class StateBase
	{
		protected T _owner;
		protected SelvarexFsm<T> _fsm;
		
		public StateBase() 
		{
		}
		
		public virtual void Init(T owner, SelvarexFsm<T> fsm)
		{
			this._owner = owner;
			this._fsm = fsm;
		}
		
		public virtual void OnEnterState()
		{
		}
		
		public virtual void Update()
		{
		}
		
		public virtual void OnExitState()
		{	
		}	
	}
}
