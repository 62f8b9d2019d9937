/*
 * Classifies a flow state as normal, final, or an error state.
 */
namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine
{
    public enum FlowStateType
    {
        Normal,

        Final,

        Error
    }
}
