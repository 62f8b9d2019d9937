/*
 * An event identified only by its FlowEventId: two instances are equal and hash alike when their
 * ids are equal, and GetHashCodeOrDefault maps a null event to 0.
 */
using System.Collections.Generic;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public class FlowEvent {
    public FlowEvent(FlowEventId eventId) {
      EventId = eventId;
    }

    public FlowEventId EventId { get; }

    public override bool Equals(object obj) {
      return obj is FlowEvent a && EqualityComparer<FlowEventId>.Default.Equals(EventId, a.EventId);
    }

    public override int GetHashCode() {
      return 290933282 + EqualityComparer<FlowEventId>.Default.GetHashCode(EventId);
    }

    public static int GetHashCodeOrDefault(FlowEvent flowEvent) {
      return flowEvent != null ? flowEvent.GetHashCode() : 0;
    }
  }
}
