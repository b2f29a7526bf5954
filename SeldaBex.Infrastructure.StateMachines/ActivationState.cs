/*
 * Marker state whose transitions surface only through the Enter and Exit events it inherits.
 */
namespace SeldaBex.Infrastructure.StateMachines
{
  public class ActivationState : EventedStateBase
  {
  }
}
