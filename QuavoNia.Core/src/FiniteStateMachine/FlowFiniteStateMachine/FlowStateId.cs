/*
 * String wrapper naming a flow state. Equality compares the wrapped strings, conversion to string
 * is implicit, and conversion from string is explicit.
 */
using System;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public struct FlowStateId {
    public string Value { get; private set; }

    public FlowStateId(string value) {
      Value = value;
    }

    public static implicit operator string(FlowStateId value) => value.Value;
    public static explicit operator FlowStateId(string value) => new FlowStateId(value);

    public override string ToString() => Value;

    public static bool operator ==(FlowStateId a, FlowStateId b) => a.Equals(b);

    public static bool operator !=(FlowStateId a, FlowStateId b) => !a.Equals(b);

    public override bool Equals(object obj) => Value == (obj as FlowStateId?)?.Value;

    public override int GetHashCode() => Value.GetHashCode();

    /// <summary>
    /// Returns a fresh GUID string on each call, so two results differ.
    /// </summary>
    public static FlowStateId Empty() => new FlowStateId(Guid.NewGuid().ToString());
  }
}
