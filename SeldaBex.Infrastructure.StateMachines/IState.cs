/*
 * Transition callbacks: the state being left gets OnExit, then the state being entered gets
 * OnEnter.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public interface IState
  {
    void OnEnter();
    void OnExit();
  }
}
