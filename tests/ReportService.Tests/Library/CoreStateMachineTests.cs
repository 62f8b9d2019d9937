/*
 * Exercises two state-machine engines through small fixtures: a door machine from NewDoorMachine,
 * whose handlers write to the Log carried on a DoorContext, and a publishing flow from NewFlow,
 * whose handlers write to a list the test passes in. Each test builds its own machine, starts it
 * with a fresh context and then feeds it events. It checks the resulting state and the recorded
 * order of handler calls. Start or StartMachine comes first, and the context returned by each call
 * is handed to the next one.
 */
using System;
using System.Collections.Generic;
using QuavoNia.Core.FiniteStateMachine.FlowFiniteStateMachine;
using QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine;
using Xunit;

namespace ReportService.Tests.Library
{
    // The Radius state machine (StateMachine / StateMachineContext) and the FlowMachine.
    public class CoreStateMachineTests
    {
        private enum Door { Open, Closed, Locked }
        private enum DoorEvent { Close, Lock, Open }

        /// <summary>
        /// The engine hands handlers the base context type, so this subclass exists only to carry a
        /// Log they can append to; the same instance travels through Start and TriggerEvent, which
        /// is why the casts back to DoorContext succeed.
        /// </summary>
        private sealed class DoorContext : StateMachineContext<Door>
        {
            public DoorContext(Door startingState) : base(startingState) { }
            public readonly List<string> Log = new List<string>();
        }

        /// <summary>
        /// Casts to DoorContext, so it must only receive contexts created as DoorContext; returning
        /// the context lets a one-line lambda serve directly as a handler.
        /// </summary>
        private static StateMachineContext<Door> Note(StateMachineContext<Door> context, string entry)
        {
            ((DoorContext)context).Log.Add(entry);
            return context;
        }

        /// <summary>
        /// Open and Closed get enter and exit handlers, Locked only an enter handler, and Locked
        /// has no outgoing transition. Passing onExitClosed replaces just the Closed exit handler,
        /// which lets a test install one that aborts.
        /// </summary>
        private static StateMachine<Door, DoorEvent> NewDoorMachine(StateEventHandler<Door> onExitClosed = null) =>
            RadiusFiniteStateMachineBuilderFunctions.NewStateMachine<Door, DoorEvent>()
                .RegisterStateHandler(Door.Open, c => Note(c, "enter Open"), c => Note(c, "exit Open"))
                .RegisterStateHandler(Door.Closed, c => Note(c, "enter Closed"), onExitClosed ?? (c => Note(c, "exit Closed")))
                .RegisterStateHandler(Door.Locked, c => Note(c, "enter Locked"))
                .RegisterTransition(DoorEvent.Close, Door.Open, Door.Closed)
                .RegisterTransition(DoorEvent.Lock, Door.Closed, Door.Locked)
                .RegisterTransition(DoorEvent.Open, Door.Closed, Door.Open);

        [Fact]
        public void RadiusMachine_StartsInANonDefaultState_AndRunsExitThenEnterOnEvents()
        {
            var machine = NewDoorMachine();
            // Starting in Closed runs only the Closed enter handler, so nothing from Open appears
            // in the log.
            var context = (DoorContext)machine.Start(new DoorContext(Door.Closed));
            context = (DoorContext)machine.TriggerEvent(DoorEvent.Lock, context);

            Assert.False(context.HasExceptions);
            Assert.Equal(Door.Locked, context.CurrentState);
            Assert.Equal(new[] { "enter Closed", "exit Closed", "enter Locked" }, context.Log);
        }

        [Fact]
        public void RadiusMachine_UnknownEvent_LeavesStateAndCollectsTheError_LaterStartDoesNotReenter()
        {
            var machine = NewDoorMachine();
            var context = (DoorContext)machine.Start(new DoorContext(Door.Open));
            // Lock has no transition from Open, so the error is collected in Exceptions instead of
            // thrown, the state stays Open and no handler writes to the log.
            context = (DoorContext)machine.TriggerEvent(DoorEvent.Lock, context);
            Assert.Equal(Door.Open, context.CurrentState);
            Assert.Contains("no transition registered for trigger event Lock from state Open", Assert.Single(context.Exceptions).Message);

            // Once the machine has moved on, Start does not enter the starting state again.
            context = (DoorContext)machine.TriggerEvent(DoorEvent.Close, context);
            // The log holds a single "enter Open", so this second Start neither re-enters Open nor
            // changes the Closed state.
            context = (DoorContext)machine.Start(context);
            Assert.Equal(Door.Closed, context.CurrentState);
            Assert.Equal(new[] { "enter Open", "exit Open", "enter Closed" }, context.Log);
        }

        [Fact]
        public void RadiusMachine_HandlerSchedulesEvent_RunsItAfterwards_AbortKeepsState()
        {
            // Closing the door schedules a Lock, which runs once the Close transition is done.
            var machine = NewDoorMachine();
            // Replaces the Closed enter handler after building; the new one schedules Lock before
            // logging, and the m argument is not used.
            machine.ModifyStateHandler(Door.Closed, (m, h) => h.WithOnEnter(c => { c.ScheduleEvent(DoorEvent.Lock); return Note(c, "enter Closed"); }));
            var context = (DoorContext)machine.Start(new DoorContext(Door.Open));
            context = (DoorContext)machine.TriggerEvent(DoorEvent.Close, context);
            Assert.Equal(Door.Locked, context.CurrentState);
            // The scheduled Lock is processed only after the Close transition finishes, so "enter
            // Closed" is logged before "exit Closed".
            Assert.Equal(new[] { "enter Open", "exit Open", "enter Closed", "exit Closed", "enter Locked" }, context.Log);

            // An exit handler that aborts keeps the machine where it is.
            var guarded = NewDoorMachine(c => { c.AbortEventProcessing = true; return c; });
            var stuck = guarded.TriggerEvent(DoorEvent.Lock, guarded.Start(new DoorContext(Door.Closed)));
            Assert.Equal(Door.Closed, stuck.CurrentState);
            Assert.Equal(new[] { "enter Closed" }, ((DoorContext)stuck).Log);
        }

        /// <summary>
        /// Published is marked Final and Failed is marked Error; the shared static instances are
        /// what the assertions compare CurrentState against.
        /// </summary>
        private static readonly FlowState Draft = new FlowState(new FlowStateId("draft"));
        private static readonly FlowState Review = new FlowState(new FlowStateId("review"));
        private static readonly FlowState Published = new FlowState(new FlowStateId("published"), FlowStateType.Final);
        private static readonly FlowState Failed = new FlowState(new FlowStateId("failed"), FlowStateType.Error);
        private static readonly FlowEvent Submit = new FlowEvent(new FlowEventId("submit"));
        private static readonly FlowEvent Approve = new FlowEvent(new FlowEventId("approve"));
        private static readonly FlowEvent Reject = new FlowEvent(new FlowEventId("reject"));

        /// <summary>
        /// Draft is the start state, Submit leads to Review, and Approve or Reject leave Review. No
        /// transition targets Failed; it is reached only through its error handler registration, as
        /// the tests below show. onEnterReview replaces the default Review enter handler.
        /// </summary>
        private static FlowMachine NewFlow(List<string> log, StateHandler onEnterReview = null) =>
            Draft.NewFlowMachine()
                .AddTransitions(Draft.On((Submit, Review)))
                .AddTransitions(Review.On((Approve, Published), (Reject, Draft)))
                .AddStartStateHandler(Draft, c => { log.Add("start"); return c; })
                .AddAnyEventTriggerHandler(c => { log.Add("any event"); return c; })
                .AddEventTriggerHandler(Approve, c => { log.Add("approve"); return c; })
                .AddStateLeaveHandler(Draft, c => { log.Add("leave " + c.CurrentState.StateId); return c; })
                .AddStateEnterHandler(Review, onEnterReview ?? (c => { log.Add("enter " + c.CurrentState.StateId); return c; }))
                .AddFinalStateHandler(c => { log.Add("final"); return c; })
                .AddErrorStateHandler(Failed, c => { log.Add("error: " + c.LastErrorMessage); return c; });

        [Fact]
        public void FlowMachine_RunsHandlersInOrder_ToTheFinalState_ThenRefusesEvents()
        {
            var log = new List<string>();
            var machine = NewFlow(log);
            var context = machine.StartMachine(new FlowStatefulContext());
            context = machine.Trigger(context, Submit);
            context = machine.Trigger(context, Approve);

            Assert.Equal(Published, context.CurrentState);
            Assert.True(context.IsTerminated);
            // Traced order: the start handler; then on Submit the any-event handler, the Draft
            // leave handler (still seeing draft), and the Review enter handler (now seeing
            // review); then on Approve the any-event handler, Approve's own handler and finally
            // the final-state handler.
            Assert.Equal(new[] { "start", "any event", "leave draft", "enter review", "any event", "approve", "final" }, log);

            // Once Published has terminated the machine, any further event sends it to Failed with
            // this fixed message.
            context = machine.Trigger(context, Submit);
            Assert.Equal(Failed, context.CurrentState);
            Assert.Equal("State machine has terminated.", context.LastErrorMessage);
        }

        [Fact]
        public void FlowMachine_HandlerThrows_MovesToErrorState_UnknownEventStays()
        {
            var log = new List<string>();
            var machine = NewFlow(log, c => throw new InvalidOperationException("review queue down"));
            var context = machine.StartMachine(new FlowStatefulContext());
            // Approve has no transition from Draft, so the state stays Draft and, unlike a
            // throwing handler, does not count as an error state.
            context = machine.Trigger(context, Approve);
            Assert.Equal(Draft, context.CurrentState);
            Assert.False(context.InErrorState);

            // Submit runs the throwing Review enter handler, which moves the machine to Failed and
            // lets the error handler log the exception's message through LastErrorMessage.
            context = machine.Trigger(context, Submit);
            Assert.Equal(Failed, context.CurrentState);
            Assert.True(context.InErrorState);
            Assert.Contains("error: review queue down", log);
        }
    }
}
