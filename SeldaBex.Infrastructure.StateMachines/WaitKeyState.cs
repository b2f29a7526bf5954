/*
 * Marker state told apart only by its type, which ChangeState<T> matches on.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public class WaitKeyState : EventedStateBase
  {
  }
}
