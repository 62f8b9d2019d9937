/*
 * Extension methods for a first-match-wins assignment chain. AssignIf stores its value only while
 * nothing has been assigned and its predicate is true. It returns the instance so calls chain, and
 * GetValue then reads the stored value or a fallback.
 */
namespace QuavoNia.Core.FlowControl
{
    public static class ConditionalAssignmentFunctions
    {
        public static ConditionalAssignment<T> AssignIf<T>(this ConditionalAssignment<T> conditionalAssignment, bool predicate, T value)
        {
            if (conditionalAssignment.Assigned || !predicate) return conditionalAssignment;
            conditionalAssignment.Value = value;
            conditionalAssignment.Assigned = true;
            return conditionalAssignment;
        }

        public static T GetValue<T>(this ConditionalAssignment<T> conditionalAssignment, T defaultValue)
            => conditionalAssignment.Assigned ? conditionalAssignment.Value : defaultValue;
    }
}
