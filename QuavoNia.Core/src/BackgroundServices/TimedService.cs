/*
 * Repeats an action through a SecondsTimer, waiting delaySeconds before the first run and after
 * each finished run; Stop pauses it.
 */
using System;

namespace QuavoNia.Core.BackgroundServices
{
    public class TimedService : IDisposable, ITimedService
    {
        private SecondsTimer _timer;

        public void Dispose()
        {
            _timer?.Dispose();
        }

        public void Start(int delaySeconds, Action action)
        {
            if (delaySeconds <= 0) throw new ArgumentOutOfRangeException(nameof(delaySeconds));

            // A repeated Start stops and disposes the old timer before replacing it.
            _timer?.Dispose();
            _timer = new SecondsTimer(action, delaySeconds);

            _timer.StartTimer();
        }

        public void Stop()
        {
            _timer?.StopTimer();
        }
    }
}
