/*
 * Runs a StateMachine against a StateMachineContext. Start enters the starting state, TriggerEvent
 * queues an event, and both then drain the context's event queue. For each queued event, the
 * transition from the current state is looked up, the from-state's exit callback runs, then the
 * to-state's enter callback, and CurrentState moves only if no callback set AbortEventProcessing.
 * Exceptions thrown along the way are caught and added to the context's Exceptions instead of
 * propagating.
 */
using System;

namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine {
  public static class RadiusFiniteStateMachineExecuteFunctions {
    public static StateMachineContext<TState> Start<TState, TEvent>(this StateMachine<TState, TEvent> machine, StateMachineContext<TState> context) {
      try {
        // Start runs only while the context still sits at its starting state; a context that has
        // already moved on is returned untouched.
        if(!context.CurrentState.Equals(context.StartingState)) {
          return context;
        }


        if(context.StartingState == null) {
          throw new Exception("No StartingState has been defined for this state machine.");
        }

        context = machine.TriggerOnEnter(context.StartingState, context);
        context = machine.FlushEventQueue(context);
      }
      catch (Exception e) {
        context.Exceptions.Add(e);
      }

      return context;
    }

    public static StateMachineContext<TState> TriggerEvent<TEvent, TState>(this StateMachine<TState, TEvent> machine, StateMachineContext<TState> context, Func<StateMachineContext<TState>, TEvent> triggerEventProvider) => machine.TriggerEvent(triggerEventProvider(context), context);

    public static StateMachineContext<TState> TriggerEvent<TEvent, TState>(this StateMachine<TState, TEvent> machine, TEvent triggerEvent, StateMachineContext<TState> context) {
      context.ScheduleEvent(triggerEvent);

      return machine.FlushEventQueue(context);
    }

    /// <summary>
    /// A single try surrounds the whole ForEachScheduledEvent call, so the first exception ends the
    /// call and is recorded on the context that was passed in.
    /// </summary>
    private static StateMachineContext<TState> FlushEventQueue<TState, TEvent>(this StateMachine<TState, TEvent> machine, StateMachineContext<TState> stateMachineContext) {
      try {
        stateMachineContext = stateMachineContext.ForEachScheduledEvent(
                                                                        (TEvent triggerEvent, StateMachineContext<TState> context) => {
                                                                          var (fromState, toState) = machine.GetTransition(triggerEvent, context.CurrentState);

                                                                          // Exit runs before enter, and the state entered is
                                                                          // the transition's to-state. For example, event Go
                                                                          // from A to B runs A's OnExit, then B's OnEnter,
                                                                          // then sets CurrentState to B.
                                                                          context = machine.TriggerOnExit(fromState, context);
                                                                          context = machine.TriggerOnEnter(toState, context);

                                                                          return context;
                                                                        }
                                                                       );
      }
      catch (Exception e) {
        stateMachineContext.Exceptions.Add(e);
      }

      return stateMachineContext;
    }

    private static StateMachineContext<TState> TriggerOnEnter<TState, TEvent>(this StateMachine<TState, TEvent> machine, TState state, StateMachineContext<TState> context) {
      context = machine.InvokeHandler(state, context, handler => handler.OnEnter);

      // When a callback has set AbortEventProcessing, CurrentState stays at the previous state.
      if(!context.AbortEventProcessing) {
        context.CurrentState = state;
      }

      return context;
    }

    private static StateMachineContext<TState> TriggerOnExit<TState, TEvent>(this StateMachine<TState, TEvent> machine, TState state, StateMachineContext<TState> context) => machine.InvokeHandler(state, context, handler => handler.OnExit);

    private static StateMachineContext<TState> InvokeHandler<TState, TEvent>(this StateMachine<TState, TEvent> machine, TState state, StateMachineContext<TState> context, Func<StateHandler<TState>, StateEventHandler<TState>> handlerProvider) {
      // Once processing is aborted, no further callbacks run, so an aborted exit also skips the
      // following enter.
      if(context.AbortEventProcessing) {
        return context;
      }

      var stateHandler = machine.GetStateHandler(state);
      var stateEventHandler = handlerProvider(stateHandler);

      // A state with no callback for this step leaves the context unchanged, but a state with no
      // registered handler at all throws from GetStateHandler.
      return stateEventHandler?.Invoke(context) ?? context;
    }
  }
}
