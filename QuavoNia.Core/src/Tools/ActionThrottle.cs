/*
 * Skips repeat runs of an action, keyed by an integer hash code, until a fixed period has passed
 * since the last run allowed for that key. The list holds at most one entry per key, and that
 * entry is replaced each time a run is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoNia.Core.Tools
{
    public class ActionThrottle
    {
        public class ThrottledItem
        {
            private DateTime ExpiresAt { get; }
            public bool HasExpired => DateTime.Now >= ExpiresAt;
            public int ItemHashCode { get; }

            public ThrottledItem(int itemHashCode, TimeSpan period)
            {
                ExpiresAt = DateTime.Now.Add(period);
                ItemHashCode = itemHashCode;
            }
        }

        private readonly TimeSpan _period;
        private readonly List<ThrottledItem> _throttledItems = new List<ThrottledItem>();

        public ActionThrottle(TimeSpan period)
        {
            _period = period;
        }

        public void ExecuteThrottled(int itemHashCode, Action action)
        {
            // With a 5 s period, a call at 0 s runs and one at 3 s is skipped. One at 6 s runs and
            // throttles the key until 11 s.
            if (IsThrottled(itemHashCode))
                return;

            action.Invoke();
        }

        public bool IsThrottled(int itemHashCode)
        {
            // A false result also records the key, which starts a new period.
            if (_throttledItems.Any(a => a.ItemHashCode == itemHashCode && !a.HasExpired))
                return true;

            // Drops this key's expired entry, if there is one, before adding a fresh entry.
            _throttledItems.Remove(_throttledItems.FirstOrDefault(a => a.ItemHashCode == itemHashCode));
            _throttledItems.Add(new ThrottledItem(itemHashCode, _period));

            return false;
        }
    }
}
