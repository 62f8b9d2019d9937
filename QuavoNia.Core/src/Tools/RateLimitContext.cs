/*
 * Counts executions, and once the count reaches the limit inside a time window it waits out a
 * throttle period before resetting. Because this is a struct and Execute returns a copy of itself,
 * state is kept only through the returned value or by calling on the same variable.
 */
using System;
using System.Threading;
using QuavoNia.Core.Dates;

namespace QuavoNia.Core.Tools
{
    public struct RateLimitContext
    {
        private int _executionCount;
        private readonly int _maxExecutions;
        private TimeSpan _lastThrottled;
        private readonly TimeSpan _throttlePeriod;
        private readonly TimeSpan _windowSize;

        private bool MaxExecutionsExceeded => _executionCount >= _maxExecutions;
        // Taken modulo a day, so a window that spans midnight UTC does not give a negative time.
        private double SecondsSinceLastThrottle => (ClockFunctions.TimeOfDayUtc() - _lastThrottled + TimeSpan.FromDays(1)).TotalSeconds % TimeSpan.FromDays(1).TotalSeconds;

        public RateLimitContext(int maxExecutions, int windowSizeSeconds, int throttlePeriodSeconds)
        {
            _executionCount = 0;
            // MinValue marks that Execute has not run yet.
            _lastThrottled = TimeSpan.MinValue;
            _maxExecutions = maxExecutions;
            _windowSize = TimeSpan.FromSeconds(windowSizeSeconds);
            _throttlePeriod = TimeSpan.FromSeconds(throttlePeriodSeconds);
        }

        ///  <summary>
        ///  Attempts to execute, throttles if needed and resets
        /// </summary>
        public RateLimitContext Execute()
        {
            if (_lastThrottled == TimeSpan.MinValue)
                _lastThrottled = ClockFunctions.TimeOfDayUtc();

            _executionCount += 1;

            // With a maximum of 3, calls one and two return here and the third checks the window.
            if (!MaxExecutionsExceeded)
                return this;

            // With a last mark of 23:59:50 and a current time of 00:00:05, this compares 15 s
            // against the window.
            var requireThrottle = SecondsSinceLastThrottle < _windowSize.TotalSeconds;
            if(requireThrottle)
                TimeOutFunctions.WaitForTimeOut(_throttlePeriod, CancellationToken.None);

            // Resets the count and the mark whether or not a wait happened, so the next window
            // starts now.
            _executionCount = 0;
            _lastThrottled = ClockFunctions.TimeOfDayUtc();

            return this;
        }
    }
}
