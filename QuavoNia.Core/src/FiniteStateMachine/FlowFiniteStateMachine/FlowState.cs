/*
 * A state in the flow machine, identified by its FlowStateId. Equality and hashing use only the
 * id, so FlowStateType plays no part in comparisons.
 */
using System.Collections.Generic;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public class FlowState {
    public FlowState(FlowStateId stateId, FlowStateType flowStateType = FlowStateType.Normal) {
      StateId = stateId;
      FlowStateType = flowStateType;
    }

    /// <summary>
    /// Each state built without an id gets a fresh GUID string, so it does not equal another state
    /// built this way.
    /// </summary>
    public FlowState(FlowStateType flowStateType = FlowStateType.Normal) {
      StateId = FlowStateId.Empty();
      FlowStateType = flowStateType;
    }

    public FlowStateType FlowStateType { get; }
    public FlowStateId StateId { get; }

    public override bool Equals(object obj) {
      return obj is FlowState a && EqualityComparer<FlowStateId>.Default.Equals(StateId, a.StateId);
    }

    public override int GetHashCode() {
      return 1621154051 + EqualityComparer<FlowStateId>.Default.GetHashCode(StateId);
    }

    public static int GetHashCodeOrDefault(FlowState flowState) {
      return flowState != null ? flowState.GetHashCode() : 0;
    }
  }
}
