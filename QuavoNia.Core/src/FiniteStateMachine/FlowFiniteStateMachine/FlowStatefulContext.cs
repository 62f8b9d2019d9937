/*
 * Mutable run state for a flow machine: the current state, the owning machine, a termination flag
 * and the last error, each changed only through its setter method.
 */
using QuavoNia.Core.Strings;
using System;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public class FlowStatefulContext : IFlowStatfulContext {
    public FlowState CurrentState { get; private set; }
    public IFlowMachine FlowMachine { get; private set; }

    /// <summary>
    /// Any of three signals counts as an error: an Error-typed current state, a non-blank message,
    /// or an exception. It throws before any state is set, because CurrentState is then null.
    /// </summary>
    public bool InErrorState => CurrentState.FlowStateType == FlowStateType.Error || !StringFunctions.IsNullOrWhiteSpace(LastErrorMessage) || LastException != null;

    public bool IsStarted => CurrentState != null;

    public bool IsTerminated { get; private set; }

    public string LastErrorMessage { get; private set; }
    public Exception LastException { get; private set; }

    public void SetCurrentState(FlowState flowState) {
      CurrentState = flowState;
    }

    public void SetFlowMachine(IFlowMachine flowMachine) {
      FlowMachine = flowMachine;
    }

    /// <summary>
    /// Sets both fields together, so a call without an exception clears any earlier one.
    /// </summary>
    public void SetLastErrorMessage(string errorMessage, Exception exception = null) {
      LastErrorMessage = errorMessage;
      LastException = exception;
    }

    public void SetTerminated() {
      IsTerminated = true;
    }
  }
}
