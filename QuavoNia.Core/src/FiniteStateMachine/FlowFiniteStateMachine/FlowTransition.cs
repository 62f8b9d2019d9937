/*
 * Describes one edge of the flow machine: an event that moves it from one state to another, plus a
 * final flag.
 */
using System.Collections.Generic;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public class FlowTransition {
    public FlowTransition(FlowEvent flowEvent, FlowState fromFlowState, FlowState toFlowState, bool isFinal = false) {
      FlowEvent = flowEvent;
      FromFlowState = fromFlowState;
      ToFlowState = toFlowState;
      IsFinal = isFinal;
    }

    public FlowEvent FlowEvent { get; }
    public FlowState FromFlowState { get; }
    public bool IsFinal { get; }
    public FlowState ToFlowState { get; }

    /// <summary>
    /// Compares the event, the from-state and the to-state. IsFinal is left out, so two transitions
    /// that differ only in that flag are equal and hash alike.
    /// </summary>
    public override bool Equals(object obj) {
      return obj is FlowTransition a && EqualityComparer<FlowEvent>.Default.Equals(FlowEvent, a.FlowEvent) && EqualityComparer<FlowState>.Default.Equals(FromFlowState, a.FromFlowState) && EqualityComparer<FlowState>.Default.Equals(ToFlowState, a.ToFlowState);
    }

    public override int GetHashCode() {
      // Combines the three hashes by repeated multiply-and-add, so the same two states with from
      // and to swapped generally hash differently.
      var hashCode = -1765499258;
      hashCode = hashCode * -1521134295 + EqualityComparer<FlowEvent>.Default.GetHashCode(FlowEvent);
      hashCode = hashCode * -1521134295 + EqualityComparer<FlowState>.Default.GetHashCode(FromFlowState);
      hashCode = hashCode * -1521134295 + EqualityComparer<FlowState>.Default.GetHashCode(ToFlowState);

      return hashCode;
    }
  }
}
