/*
 * Lets callers switch state by type without holding the concrete state objects.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public interface IStateMachine
  {
    void ChangeState<T>();
  }
}
