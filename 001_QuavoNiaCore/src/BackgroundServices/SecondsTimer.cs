using System;
using System.Threading;

namespace QuavoNia.Core.BackgroundServices
{
    public class SecondsTimer : IDisposable
    {
        private readonly int _milliseconds;

        private readonly Timer _timer;

        private readonly Action _timerCallback;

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
            _timer?.Dispose();
        }

        private void DoWork(object state)
        {
            try
            {
                // The timer is rescheduled only after the callback returns or throws, so the delay
                // counts from the end of each run.
                StopTimer();

                _timerCallback();
            }
            finally
            {
                StartTimer();
            }
        }

        public void StartTimer()
        {
            _timer.Change(_milliseconds, -1);
        }

        public void StopTimer()
        {
            _timer.Change(-1, -1);
        }
    }
}
