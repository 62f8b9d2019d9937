/*
 * Fluent extension methods that build and start a FlowMachine. A machine is created from its
 * initial state, then transitions and handlers are chained on, and each call returns whatever the
 * FlowMachine method returns. Transitions come from the On helpers, which pair a from-state with
 * one or more (event, to-state) pairs and always mark them non-final. StartMachine passes a
 * caller-supplied context to the machine's Start and returns what Start returns.
 */
using System.Linq;

namespace QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine {
  public static class FlowBuilderFunctions {
    public static FlowMachine NewFlowMachine(this FlowState initialState) {
      var flowMachine = new FlowMachine();
      flowMachine.SetInitialState(initialState);

      return flowMachine;
    }

    public static FlowMachine AddTransition(this FlowMachine flowMachine, FlowTransition flowTransition) => flowMachine.AddTransition(flowTransition);

    public static FlowMachine AddStartStateHandler(this FlowMachine flowMachine, FlowState flowState, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.StartState, flowState, func));
    public static FlowMachine AddFinalStateHandler(this FlowMachine flowMachine, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.FinalState, func));
    /// <summary>
    /// Sets the machine's error state first, then adds an Error handler that, unlike the
    /// start-state handler, is built without a state argument.
    /// </summary>
    public static FlowMachine AddErrorStateHandler(this FlowMachine flowMachine, FlowState errorState, StateHandler func) {
      flowMachine.SetErrorState(errorState);

      return flowMachine.AddHandler(new FlowHandler(FlowHandlerType.Error, func));
    }

    public static FlowMachine AddStateEnterHandler(this FlowMachine flowMachine, FlowState flowState, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.StateEnter, flowState, func));
    public static FlowMachine AddStateLeaveHandler(this FlowMachine flowMachine, FlowState flowState, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.StateLeave, flowState, func));

    public static FlowMachine AddEventTriggerHandler(this FlowMachine flowMachine, FlowEvent flowEvent, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.EventTrigger, flowEvent, func));

    public static FlowMachine AddAnyStateEnterHandler(this FlowMachine flowMachine, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.AnyStateEnter, func));
    public static FlowMachine AddAnyStateLeaveHandler(this FlowMachine flowMachine, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.AnyStateLeave, func));

    public static FlowMachine AddAnyEventTriggerHandler(this FlowMachine flowMachine, StateHandler func) => flowMachine.AddHandler(new FlowHandler(FlowHandlerType.AnyEventTrigger, func));

    public static FlowTransition On(this FlowState fromFlowState, FlowEvent flowEvent, FlowState toFlowState) => new FlowTransition(flowEvent, fromFlowState, toFlowState, false);

    /// <summary>
    /// Fans one from-state out to several targets in the order given: state A with (e1, B) and (e2,
    /// C) yields two transitions, A on e1 to B and A on e2 to C. An empty list yields an empty
    /// array.
    /// </summary>
    public static FlowTransition[] On(this FlowState fromFlowState, params (FlowEvent FlowEvent, FlowState ToFlowState)[] transitions) => transitions.Select(transition => new FlowTransition(transition.FlowEvent, fromFlowState, transition.ToFlowState, false)).ToArray();

    public static IFlowStatfulContext StartMachine(this FlowMachine flowMachine, IFlowStatfulContext flowStatfulContext) => flowMachine.Start(flowStatfulContext);
  }
}
