/*
 * Holds the starting and current state of a machine run, together with an exception list and an
 * event queue that are both created lazily. ForEachScheduledEvent drains the queued events in
 * order.
 */
using System;
using System.Collections.Generic;

namespace QuavoNia.Core.FiniteStateMachine.RadiusFiniteStateMachine
{
    public abstract class StateMachineContext<TState>
    {
        private List<Exception> _exceptions;
        private Queue<object> _scheduledEvents;

        protected StateMachineContext(TState startingState)
        {
            StartingState = startingState;
            CurrentState = startingState;
        }

        public bool AbortEventProcessing { get; set; }

        public TState CurrentState { get; set; }

        /// <summary>
        /// The list is created on first read, so checking HasExceptions also creates it.
        /// </summary>
        public List<Exception> Exceptions => _exceptions ?? (_exceptions = new List<Exception>());

        public bool HasExceptions => Exceptions.Count > 0;

        public TState StartingState { get; }

        public void ScheduleEvent<TEvent>(TEvent triggerEvent)
        {
            if (_scheduledEvents is null)
                _scheduledEvents = new Queue<object>();

            _scheduledEvents.Enqueue(triggerEvent);
        }

        internal StateMachineContext<TState> ForEachScheduledEvent<TEvent>(
            Func<TEvent, StateMachineContext<TState>, StateMachineContext<TState>> func)
        {
            if (_scheduledEvents is null) return this;

            var context = this;
            // Events come out first in, first out, and events scheduled on this context while the
            // loop runs are drained too. Each one is cast to TEvent, so an event of another type
            // throws InvalidCastException.
            while (_scheduledEvents.Count > 0)
                context = func.Invoke((TEvent)_scheduledEvents.Dequeue(), context);

            return context;
        }
    }
}
