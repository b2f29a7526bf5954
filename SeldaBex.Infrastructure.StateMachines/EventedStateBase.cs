/*
 * Turns transition callbacks into events, so code reacts to a state being entered or left without
 * subclassing it.
 */
#region

using System;

#endregion

namespace SeldaBex.Infrastructure.StateMachines
{
  public abstract class EventedStateBase : IState
  {
    public event Action Enter;
    public event Action Exit;

    public void OnEnter()
    {
      Enter?.Invoke();
    }

    public void OnExit()
    {
      Exit?.Invoke();
    }
  }
}
