/*
 * Runs a finite state machine over a flow context that callers pass in. Transitions are looked up
 * by event and source state, and handlers by handler type plus an event or a state. Start and
 * Trigger both run their work through WrapInTransitionContext, which marks the machine busy for
 * one thread, sends any exception down the error path and then clears the busy mark. A trigger
 * runs the trigger handlers, follows the matching transition through the leave and enter handlers,
 * and on reaching a final state runs the final-state handler and terminates the context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine
{
    public class FlowMachine : IFlowMachine
    {
        private readonly Dictionary<string, FlowHandler> _handlers = new Dictionary<string, FlowHandler>();

        private readonly object _lockObject = new object();

        /// <summary>
        /// Keys are the event's hash code and the source state's hash code joined by a dash, built
        /// the same way by AddTransition and GetTransitionKey.
        /// </summary>
        private readonly Dictionary<string, FlowTransition> _transitions = new Dictionary<string, FlowTransition>();
        private int _inUseByThreadId;
        private FlowState _errorState;
        private FlowState _initialState;
        private bool _isTransitioning;
        private int _transitionCallDepth;

        public IFlowStatfulContext Trigger(IFlowStatfulContext flowContext, FlowEvent flowEvent)
        {
            return WrapInTransitionContext(flowContext, context =>
            {
                // A terminated context gets no handlers or transitions and goes down the error
                // path instead.
                if (context.IsTerminated)
                {
                    context = TransitionToErrorState(context, "State machine has terminated.");
                    return context;
                }

                context = InvokeHandler(context, FlowHandlerType.AnyEventTrigger);

                context = InvokeHandler(context, FlowHandlerType.EventTrigger, flowEvent);

                // The lookup uses the current state of the context returned by the two trigger
                // handlers, so what those handlers do decides which transition, if any, fires.
                var transition = FindTransition(flowEvent, context.CurrentState);
                context = transition != null ? TransitionTo(context, transition.FromFlowState, transition.ToFlowState) : context;

                if (transition?.ToFlowState?.FlowStateType != FlowStateType.Final)
                    return context;

                context = InvokeHandler(context, FlowHandlerType.FinalState);
                context.SetTerminated();
                return context;
            });
        }

        public bool IsTransitioning()
        {
            lock (_lockObject)
            {
                return _isTransitioning;
            }
        }

        public IFlowStatfulContext Start(IFlowStatfulContext flowContext)
        {
            // This check sits outside the wrapper, so a missing initial state throws to the caller
            // instead of taking the error path.
            if (_initialState == null) throw new Exception("Initial state may not be null.");
            return WrapInTransitionContext(flowContext, context =>
            {
                context.SetFlowMachine(this);

                if (!context.IsStarted)
                {
                    // The start-state handler runs before the current state is set, and no enter
                    // handlers run for the initial state.
                    context = InvokeHandler(context, FlowHandlerType.StartState, _initialState);
                    context.SetCurrentState(_initialState);
                }

                return context;
            });
        }

        public FlowMachine AddTransitions(FlowTransition[] transitions)
        {
            foreach (var transition in transitions)
                AddTransition(transition);
            return this;
        }

        public FlowMachine AddTransition(FlowTransition transition)
        {
            // The key holds only hash codes, so two transitions whose event and source state hash
            // alike count as duplicates and the second one throws.
            var key = $"{transition.FlowEvent.GetHashCode()}-{transition.FromFlowState.GetHashCode()}";
            if (_transitions.ContainsKey(key)) throw new Exception("This transition already exists.");

            _transitions.Add(key, transition);
            return this;
        }

        public FlowMachine AddHandler(FlowHandler handler)
        {
            // A handler with an event is keyed by the event alone, even if it also has a state.
            // Otherwise the state, or the default for a missing state, supplies the hash.
            var hashCode = handler.FlowEvent?.GetHashCode() ?? FlowState.GetHashCodeOrDefault(handler.FlowState);
            var key = $"{handler.HandlerType}-{hashCode}";
            if (_handlers.ContainsKey(key)) throw new Exception("This handler already exists.");

            _handlers.Add(key, handler);
            return this;
        }

        public void SetErrorState(FlowState errorState)
        {
            _errorState = errorState;
        }

        public void SetInitialState(FlowState initialState)
        {
            _initialState = initialState;
        }

        private IFlowStatfulContext WrapInTransitionContext(
            IFlowStatfulContext flowContext,
            Func<IFlowStatfulContext, IFlowStatfulContext> func)
        {
            // This is called before the try, so the in-progress exception raised for another
            // thread reaches the caller rather than the error path.
            BeginTransitioning();
            try
            {
                return func.Invoke(flowContext);
            }
            catch (Exception e)
            {
                // The error path receives the context first passed in, not any context a handler
                // returned before the exception.
                return TransitionToErrorState(flowContext, e.Message, e);
            }
            finally
            {
                // This runs on every exit, including when the error path itself throws, so each
                // BeginTransitioning is matched by one EndTransitioning.
                EndTransitioning();
            }
        }

        private IFlowStatfulContext TransitionToErrorState(
            IFlowStatfulContext flowContext,
            string errorMessage,
            Exception exception = null)
        {
            // The Error handler runs before the context is moved to the error state, and the state
            // is left alone when no error state was set.
            flowContext.SetLastErrorMessage(errorMessage, exception);
            flowContext = InvokeHandler(flowContext, FlowHandlerType.Error);
            if (_errorState != null) flowContext.SetCurrentState(_errorState);

            return flowContext;
        }

        private void BeginTransitioning()
        {
            lock (_lockObject)
            {
                // The check is reentrant for the owning thread. A handler that calls Trigger on
                // the same thread passes, while any other thread throws until the outer call ends.
                if (_isTransitioning && !(_inUseByThreadId == Thread.CurrentThread.ManagedThreadId))
                    throw new Exception(
                        "Transition already in progess. Call IsTransitioning() before triggering a transition to determine if already transitioning.");

                // Counts nesting. For example, an outer Trigger makes the depth 1 and a nested
                // call from a handler makes it 2, so only the outer EndTransitioning brings it
                // back to 0 and clears the busy flag.
                _transitionCallDepth++;
                if (_isTransitioning) return;

                _isTransitioning = true;
                _inUseByThreadId = Thread.CurrentThread.ManagedThreadId;
            }
        }

        private void EndTransitioning()
        {
            lock (_lockObject)
            {
                _transitionCallDepth--;

                if (_transitionCallDepth > 0) return;

                _isTransitioning = false;
                _inUseByThreadId = 0;
            }
        }

        private FlowTransition FindTransition(FlowEvent flowEvent, FlowState state)
        {
            var key = GetTransitionKey(flowEvent, state);
            return !_transitions.ContainsKey(key) ? null : _transitions[key];
        }

        private static string GetTransitionKey(FlowEvent flowEvent, FlowState flowState)
        {
            return $"{flowEvent.GetHashCode()}-{flowState.GetHashCode()}";
        }

        private IFlowStatfulContext TransitionTo(
            IFlowStatfulContext flowContext,
            FlowState fromState,
            FlowState toState)
        {
            // A null source state skips the leave handlers. The order is any-leave, state-leave,
            // set the state, any-enter, then state-enter.
            if (fromState != null) flowContext = Leave(flowContext, fromState);
            flowContext.SetCurrentState(toState);
            return Enter(flowContext, toState);
        }

        private IFlowStatfulContext Enter(
            IFlowStatfulContext flowContext,
            FlowState flowState)
        {
            flowContext = InvokeHandler(flowContext, FlowHandlerType.AnyStateEnter);
            return InvokeHandler(flowContext, FlowHandlerType.StateEnter, flowState);
        }

        private IFlowStatfulContext Leave(
            IFlowStatfulContext flowContext,
            FlowState flowState)
        {
            flowContext = InvokeHandler(flowContext, FlowHandlerType.AnyStateLeave);
            return InvokeHandler(flowContext, FlowHandlerType.StateLeave, flowState);
        }

        private IFlowStatfulContext InvokeHandler(
            IFlowStatfulContext flowContext,
            FlowHandlerType handlerType,
            FlowState flowState = null)
        {
            var stateId = flowState?.StateId;
            Trace.WriteLine($"[FlowState]InvokeHandler->{handlerType}->{(stateId.HasValue ? (string)stateId.Value : "")}");
            // Turns the state into its hash for the key, so handlers registered with neither event
            // nor state are found through the default hash for a null state.
            return InvokeHandler(flowContext, handlerType, FlowState.GetHashCodeOrDefault(flowState));
        }

        private IFlowStatfulContext InvokeHandler(
            IFlowStatfulContext flowContext,
            FlowHandlerType handlerType,
            FlowEvent flowEvent)
        {
            var eventId = flowEvent?.EventId;
            Trace.WriteLine($"[FlowEvent]InvokeHandler->{handlerType}->{(eventId.HasValue ? (string)eventId.Value : "")}");
            return InvokeHandler(flowContext, handlerType, FlowEvent.GetHashCodeOrDefault(flowEvent));
        }

        private IFlowStatfulContext InvokeHandler(
            IFlowStatfulContext flowContext,
            FlowHandlerType handlerType,
            int hashCode)
        {
            var key = $"{handlerType}-{hashCode}";
            if (!_handlers.ContainsKey(key)) return flowContext;

            var handler = _handlers[key];
            return handler?.Invoke(flowContext) ?? flowContext;
        }
    }
}
