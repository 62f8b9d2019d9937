/*
 * Carries a value plus a flag showing whether it was assigned.
 */
namespace QuavoNia.Core.FlowControl
{
    public struct ConditionalAssignment<T>
    {
        public bool Assigned;

        public T Value;
    }
}
