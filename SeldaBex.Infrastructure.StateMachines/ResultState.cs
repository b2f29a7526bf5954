/*
 * State defined only by its type; its behaviour comes from handlers subscribed to its Enter and
 * Exit events.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public class ResultState : EventedStateBase
  {
  }
}
