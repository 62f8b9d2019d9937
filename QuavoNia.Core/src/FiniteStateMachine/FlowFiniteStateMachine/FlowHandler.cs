/*
 * Pairs a state handler callback with a handler type and the optional event or state it applies
 * to, so FlowMachine can file it under a lookup key and run it against a flow context. The shorter
 * constructors set whichever of event and state is not given to null, and equality and hashing use
 * only type, event and state, never the callback.
 */
using System;
using System.Collections.Generic;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine
{
    public class FlowHandler
    {
        private readonly StateHandler _handler;

        public FlowHandler(
            FlowHandlerType handlerType,
            FlowEvent flowEvent,
            FlowState flowState,
            StateHandler handler)
        {
            _handler = handler;
            FlowEvent = flowEvent;
            FlowState = flowState;
            HandlerType = handlerType;
        }

        public FlowHandler(
            FlowHandlerType handlerType,
            FlowEvent flowEvent,
            StateHandler handler) : this(handlerType, flowEvent, null, handler)
        {
        }

        public FlowHandler(
            FlowHandlerType handlerType,
            FlowState flowState,
            StateHandler handler) : this(handlerType, null, flowState, handler)
        {
        }

        public FlowHandler(
            FlowHandlerType handlerType,
            StateHandler handler) : this(handlerType, null, null, handler)
        {
        }

        public FlowEvent FlowEvent { get; }
        public FlowState FlowState { get; }
        public FlowHandlerType HandlerType { get; }

        public override bool Equals(object obj)
        {
            return obj is FlowHandler flowHandler &&
                   EqualityComparer<FlowState>.Default.Equals(FlowState, flowHandler.FlowState) &&
                   EqualityComparer<FlowEvent>.Default.Equals(FlowEvent, flowHandler.FlowEvent) &&
                   HandlerType == flowHandler.HandlerType;
        }

        public override int GetHashCode()
        {
            // Folds state, event and handler type in that fixed order, and the multiplications
            // wrap on overflow unless the build turns on checked arithmetic.
            var hashCode = -3764863;
            hashCode = hashCode * -1521134295 + EqualityComparer<FlowState>.Default.GetHashCode(FlowState);
            hashCode = hashCode * -1521134295 + EqualityComparer<FlowEvent>.Default.GetHashCode(FlowEvent);
            hashCode = hashCode * -1521134295 + HandlerType.GetHashCode();
            return hashCode;
        }

        public IFlowStatfulContext Invoke(IFlowStatfulContext flowStatfulContext)
        {
            // A missing callback, or one that returns null, gives the caller back the context it
            // passed in, so a handler can never replace the context with null.
            return _handler?.Invoke(flowStatfulContext) ?? flowStatfulContext;
        }
    }
}
