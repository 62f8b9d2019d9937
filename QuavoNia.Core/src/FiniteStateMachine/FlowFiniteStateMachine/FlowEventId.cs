/*
 * A string wrapper used as an event id. Equality compares the wrapped strings, conversion to
 * string is implicit, and conversion from string must be explicit.
 */
namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public struct FlowEventId {
    public string Value { get; private set; }

    public FlowEventId(string value) {
      Value = value;
    }

    public static implicit operator string(FlowEventId value) => value.Value;
    public static explicit operator FlowEventId(string value) => new FlowEventId(value);

    public override string ToString() => Value;

    public static bool operator ==(FlowEventId a, FlowEventId b) => a.Equals(b);

    public static bool operator !=(FlowEventId a, FlowEventId b) => !a.Equals(b);

    public override bool Equals(object obj) => Value == (obj as FlowEventId?)?.Value;

    /// <summary>
    /// Throws NullReferenceException for a default FlowEventId, whose Value is null.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode();
  }
}
