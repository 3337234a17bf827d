/// <summary>
/// Runs a generic state machine whose states are nested StateBase subclasses, all bound to one
/// owner at construction. Transitions are queued in NextState and applied by ChangeState, which
/// exits the old state before entering the new one. Update applies any pending transition, runs the
/// current state's OnUpdate unless paused, then applies a transition requested during that update
/// in the same call. ForceState applies a transition at once.
/// </summary>
public class OldFsm<T> {
  private bool _pause;

  public OldFsm(T p_owner, StateBase[] p_states, StateBase p_initialState) {
    Owner = p_owner;

    foreach (StateBase state in p_states) {
      state.Init(Owner, this);
    }

    NextState = p_initialState;
    PreviousState = null;
    CurrentState = null;
    _pause = false;
  }

  public T Owner { get; protected set; }
  public StateBase CurrentState { get; protected set; }
  public StateBase PreviousState { get; protected set; }
  public StateBase NextState { get; protected set; }

  public void Update() {
    ChangeState();

    if (CurrentState != null && !_pause) {
      CurrentState.OnUpdate();
    }

    ChangeState();
  }

  private void ChangeState() {
    if (NextState == null) {
      return;
    }

    PreviousState = CurrentState;
    CurrentState = NextState;
    // NextState is cleared before the callbacks run, so a state calling SetNextState from
    // OnEnterState queues a fresh transition.
    NextState = null;

    if (PreviousState != null) {
      PreviousState.OnExitState();
    }

    CurrentState.OnEnterState();
  }

  public void ForceState(StateBase p_state) {
    NextState = p_state;
    ChangeState();
  }

  public void SetNextState(StateBase p_state) {
    NextState = p_state;
  }

  public void Pause() {
    _pause = true;
  }
  public void Resume() {
    _pause = false;
  }

  public abstract class StateBase {
    protected T _owner;
    protected OldFsm<T> _fsm;

    public abstract void OnEnterState();
    public abstract void OnUpdate();
    public abstract void OnExitState();

    protected StateBase() {}

    public virtual void Init(T owner, OldFsm<T> fsm) {
      _owner = owner;
      _fsm = fsm;
    }
  }
}
