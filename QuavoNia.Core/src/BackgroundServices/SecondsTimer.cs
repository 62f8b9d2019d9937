using System;
using System.Threading;

namespace QuavoNia.Core.BackgroundServices
{
    public class SecondsTimer : IDisposable
    {
        private readonly int _milliseconds;

        private readonly Timer _timer;

        private readonly Action _timerCallback;

        private bool _stopped;

        public SecondsTimer(Action callback, int seconds)
        {
            _timerCallback = callback;

            // For example, 30 seconds becomes 30000 milliseconds.
            _milliseconds = seconds * 1000;
            // The timer is created with no due time, so nothing fires until StartTimer.
            _timer = new Timer(DoWork);
        }

        public void Dispose()
        {
            // Stopped first, so a run still in progress does not reschedule the disposed timer.
            StopTimer();
            _timer?.Dispose();
        }

        private void DoWork(object state)
        {
            try
            {
                // The timer is rescheduled only after the callback returns or throws, so the delay
                // counts from the end of each run; a StopTimer during the run keeps it stopped.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);

                _timerCallback();
            }
            finally
            {
                lock (_timer)
                    if (!_stopped) _timer.Change(_milliseconds, Timeout.Infinite);
            }
        }

        public void StartTimer()
        {
            lock (_timer)
            {
                _stopped = false;
                _timer.Change(_milliseconds, Timeout.Infinite);
            }
        }

        public void StopTimer()
        {
            lock (_timer)
            {
                _stopped = true;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
    }
}
