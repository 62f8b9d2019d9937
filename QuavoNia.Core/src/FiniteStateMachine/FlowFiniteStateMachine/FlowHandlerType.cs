/*
 * Handler kinds for the flow machine: event triggers, start, enter and leave (for one state or any
 * state), final, and error.
 */
namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine
{
    public enum FlowHandlerType
    {
        EventTrigger,

        AnyEventTrigger,

        StartState,

        StateEnter,

        AnyStateEnter,

        StateLeave,

        AnyStateLeave,

        FinalState,

        Error
    }
}
