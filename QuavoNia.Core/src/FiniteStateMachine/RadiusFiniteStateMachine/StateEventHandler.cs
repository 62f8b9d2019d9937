/*
 * Delegate mapping one StateMachineContext for a state type to another.
 */
namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine
{
    public delegate StateMachineContext<TState> StateEventHandler<TState>(StateMachineContext<TState> context);
}
