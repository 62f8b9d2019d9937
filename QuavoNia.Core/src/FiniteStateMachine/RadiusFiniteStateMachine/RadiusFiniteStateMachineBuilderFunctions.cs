/*
 * Fluent helpers for assembling a generic StateMachine: create the machine, build StateHandlers
 * for states with optional enter and exit callbacks, and register, look up or replace them on the
 * machine. Handler factories receive the machine itself so they can read it while building.
 */
using System;

namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine {
  public static class RadiusFiniteStateMachineBuilderFunctions {
    public static StateMachine<TState, TEvent> NewStateMachine<TState, TEvent>() => new StateMachine<TState, TEvent>();

    public static StateMachine<TState, TEvent> RegisterStateHandler<TState, TEvent>(this StateMachine<TState, TEvent> stateMachine, Func<StateMachine<TState, TEvent>, StateHandler<TState>> factory)
      => stateMachine.RegisterStateHandler(factory(stateMachine));

    public static StateMachine<TState, TEvent> RegisterStateHandler<TState, TEvent>(this StateMachine<TState, TEvent> stateMachine, TState state, StateEventHandler<TState> onEnter, StateEventHandler<TState> onExit = null)
      => stateMachine.RegisterStateHandler(NewStateHandler(state).WithOnEnter(onEnter).WithOnExit(onExit));

    /// <summary>
    /// Reads the handler already registered for the state, lets the factory return a new or changed
    /// one, then replaces it. It throws when the state has no handler, because GetStateHandler
    /// throws.
    /// </summary>
    public static StateMachine<TState, TEvent> ModifyStateHandler<TState, TEvent>(this StateMachine<TState, TEvent> stateMachine, TState state, Func<StateMachine<TState, TEvent>, StateHandler<TState>, StateHandler<TState>> factory)
      => stateMachine.ReplaceStateHandler(factory(stateMachine, stateMachine.GetStateHandler(state)));

    public static StateHandler<TState> WithStateHandler<TState, TEvent>(this StateMachine<TState, TEvent> stateMachine, TState state) => stateMachine.GetStateHandler(state);

    public static StateHandler<TState> NewStateHandler<TState>(this TState state) => new StateHandler<TState>(state);
    /// <summary>
    /// A null handler leaves any existing callback in place instead of clearing it;
    /// RegisterStateHandler relies on this for its optional onExit.
    /// </summary>
    public static StateHandler<TState> WithOnEnter<TState>(this StateHandler<TState> stateHandler, StateEventHandler<TState> handler) {
      if (handler == null) {
        return stateHandler;
      }

      stateHandler.SetOnEnter(handler);

      return stateHandler;
    }

    public static StateHandler<TState> WithOnExit<TState>(this StateHandler<TState> stateHandler, StateEventHandler<TState> handler) {
      if (handler == null) {
        return stateHandler;
      }

      stateHandler.SetOnExit(handler);

      return stateHandler;
    }
  }
}
