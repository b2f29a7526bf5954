/*
 * Keeps one state active out of a fixed set, entering the first state at construction and
 * switching by type afterwards.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public class StateMachine<TState> : IStateMachine where TState : class, IState
  {
    private TState[] _states;
    private TState _activeState;

    public StateMachine(params TState[] states)
    {
      _states = states;
      // Needs at least one state, because an empty array makes states[0] throw.
      ActivateState(states[0]);
    }

    public void ChangeState<T>()
    {
      foreach (var state in _states)
      {
        // The first match in array order wins, even if it is already active, in which case it is
        // exited and re-entered; if nothing matches, nothing changes.
        if (state is T)
        {
          ActivateState(state);
          return;
        }
      }
    }

    private void ActivateState(TState state)
    {
      if (_activeState != null)
      {
        _activeState.OnExit();
      }

      _activeState = state;
      _activeState.OnEnter();
    }
  }
}
