/*
 * Contracts for a flow machine and the context it carries. Trigger takes a context and an event
 * and returns a context. The context exposes its current state, machine, started, terminated and
 * error status, and changes them only through its setter methods.
 */
using System;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine
{
    public interface IFlowMachine
    {
        IFlowStatfulContext Trigger(IFlowStatfulContext flowContext, FlowEvent flowEvent);

        bool IsTransitioning();
    }

    public interface IFlowStatfulContext
    {
        FlowState CurrentState { get; }

        IFlowMachine FlowMachine { get; }

        bool IsStarted { get; }

        bool IsTerminated { get; }

        string LastErrorMessage { get; }

        bool InErrorState { get; }

        void SetCurrentState(FlowState flowState);

        void SetFlowMachine(IFlowMachine flowMachine);

        void SetLastErrorMessage(string errorMessage, Exception exception = null);

        void SetTerminated();
    }

    public delegate IFlowStatfulContext StateHandler(IFlowStatfulContext flowStatfulContext);
}
