/*
 * Holds a process-wide list of in-flight string keys behind one lock, so callers can mark, check
 * and clear work. Add skips duplicates, so each key appears at most once.
 */
using System.Collections.Generic;
using System.Linq;

namespace ReportService.Utilities.Extensions
{
    public static class ProcessingManagerFunctions
    {
        private static readonly List<string> Inflight = new List<string>();

        private static readonly object Lock = new object();

        public static void Add(string key)
        {
            lock (Lock)
            {
                // Contains takes the same lock again, and C# locks are reentrant, so this does not
                // deadlock.
                if (Contains(key))
                {
                    return;
                }

                Inflight.Add(key);
            }
        }

        public static void Remove(string key)
        {
            lock (Lock)
            {
                if (!Contains(key))
                {
                    return;
                }

                Inflight.Remove(key);
            }
        }

        public static bool Contains(string key)
        {
            lock (Lock)
            {
                return Inflight.Any(a => a == key);
            }
        }
    }
}
