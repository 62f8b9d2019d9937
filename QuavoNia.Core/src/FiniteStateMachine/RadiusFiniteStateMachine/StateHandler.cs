/*
 * Holds the optional enter and exit callbacks for one state. The setters return the handler so
 * calls can be chained, and a later set replaces the earlier callback.
 */
namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine {
  public class StateHandler<TState> {
    public StateEventHandler<TState> OnEnter { get; private set; }
    public StateEventHandler<TState> OnExit { get; private set; }
    public TState State { get; }

    public StateHandler(TState state) {
      State = state;
    }

    public StateHandler<TState> SetOnEnter(StateEventHandler<TState> handler) {
      OnEnter = handler;

      return this;
    }

    public StateHandler<TState> SetOnExit(StateEventHandler<TState> handler) {
      OnExit = handler;

      return this;
    }
  }
}
