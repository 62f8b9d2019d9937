/*
 * Holds an event fixed at construction plus settable from and to states.
 */
namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine {
  public class Transition<TEvent, TState> {
    public TEvent Event { get; }
    public TState FromState { get; set; }
    public TState ToState { get; set; }

    public Transition(TEvent @event) { Event = @event; }
  }
}
