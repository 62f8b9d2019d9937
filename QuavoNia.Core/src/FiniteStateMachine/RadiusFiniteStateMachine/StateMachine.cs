/*
 * Stores a machine's definition in three dictionaries: transitions keyed by event and from-state,
 * a handler for each state, and the events leaving each state. Registration throws on duplicates
 * and self-transitions, and lookups throw when nothing matches, so a missing transition or handler
 * surfaces as an exception at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine {
  public class StateMachine<TState, TEvent> {
    /// <summary>
    /// Scans the map linearly with Equals instead of indexing it, and returns an empty array for a
    /// state with no outgoing events.
    /// </summary>
    public TEvent[] GetEventsForFromState(TState fromState) => _fromStateEvents.Where(a => a.Key.Equals(fromState)).Select(a => a.Value).FirstOrDefault()?.ToArray() ?? new TEvent[0];
    public StateHandler<TState> GetStateHandler(TState state) {
      if(!_stateHandlers.ContainsKey(state)) {
        throw new Exception($"There is no state handler registered for state: {state}");
      }

      return _stateHandlers[state];
    }

    public (TState, TState) GetTransition(TEvent triggerEvent, TState fromState) {
      var transitionKey = BuildTransitionKey(triggerEvent, fromState);

      if(!_transitions.ContainsKey(transitionKey)) {
        throw new Exception($"There is no transition registered for trigger event {triggerEvent} from state {fromState}");
      }

      return _transitions[transitionKey];
    }

    public StateMachine<TState, TEvent> RegisterTransition(TEvent triggerEvent, TState fromState, TState toState) {
      // Self-transitions are refused; for example, (Go, A, A) throws.
      if(fromState.Equals(toState)) {
        throw new Exception($"From state ({fromState}) and to state {toState} may not be the same for transition {triggerEvent}.");
      }

      var transitionKey = BuildTransitionKey(triggerEvent, fromState);

      if(_transitions.ContainsKey(transitionKey)) {
        throw new Exception($"There is already a transition registered for trigger event {triggerEvent} from state {fromState}");
      }

      _transitions.Add(transitionKey, (fromState, toState));

      RegisterFromStateEvents(triggerEvent, fromState);

      return this;
    }

    private void RegisterFromStateEvents(TEvent triggerEvent, TState fromState) {
      if(!_fromStateEvents.ContainsKey(fromState)) {
        _fromStateEvents.Add(fromState, new List<TEvent>());
      }

      _fromStateEvents[fromState].Add(triggerEvent);
    }

    /// <summary>
    /// Keys are built from the ToString text of the event and the state, so values that print alike
    /// share a key. For example, event "a-b" from state "c" and event "a" from state "b-c" both
    /// become "a-b-c".
    /// </summary>
    private static string BuildTransitionKey(TEvent triggerEvent, TState fromState) => $"{triggerEvent}-{fromState}";

    public StateMachine<TState, TEvent> RegisterStateHandler(StateHandler<TState> handler) {
      if(_stateHandlers.ContainsKey(handler.State)) {
        throw new Exception($"State handler already registered for state: {handler.State}");
      }

      _stateHandlers.Add(handler.State, handler);

      return this;
    }

    /// <summary>
    /// Removes any existing handler for the state before registering the new one, so unlike
    /// RegisterStateHandler it does not throw for a state that is already registered.
    /// </summary>
    public StateMachine<TState, TEvent> ReplaceStateHandler(StateHandler<TState> handler) {
      if(_stateHandlers.ContainsKey(handler.State)) {
        _stateHandlers.Remove(handler.State);
      }

      RegisterStateHandler(handler);

      return this;
    }

    private readonly Dictionary<TState, List<TEvent>> _fromStateEvents = new Dictionary<TState, List<TEvent>>();
    private readonly Dictionary<TState, StateHandler<TState>> _stateHandlers = new Dictionary<TState, StateHandler<TState>>();
    private readonly Dictionary<string, (TState, TState)> _transitions = new Dictionary<string, (TState, TState)>();
  }
}
