/*
 * Iterates a non-generic IEnumerable and casts each element to T, treating a null sequence as
 * empty. An element that is not a T throws InvalidCastException, except where a caller-supplied
 * cast converts it.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace QuavoNia.Core.Lists
{
    public static class EnumeratorFunctions
    {
        /// <summary>
        /// Returns default(T) both when nothing matches and for a null sequence. A matching element
        /// equal to default(T) therefore looks the same as no match.
        /// </summary>
        public static T FindFirst<T>(this IEnumerable enumerable, Func<T, bool> predicate)
        {
            if (enumerable == null)
                return default(T);

            var enumerator = enumerable.GetEnumerator();
            // Disposes the enumerator when it is IDisposable, also on the early return from a
            // match.
            using var disposableEnumerator = enumerator as IDisposable;

            while (enumerator.MoveNext())
            {
                var value = (T)enumerator.Current;

                if (predicate(value))
                    return value;
            }

            return default(T);
        }

        public static void Iter<T>(this IEnumerable enumerable, Action<T> fn)
        {
            if (enumerable == null)
                return;

            var enumerator = enumerable.GetEnumerator();

            while (enumerator.MoveNext())
                fn((T)enumerator.Current);
        }

        /// <summary>
        /// The cast function handles elements a direct cast rejects, such as turning a boxed int
        /// into a long, which (T) unboxing would refuse.
        /// </summary>
        public static void Iter<T>(this IEnumerable enumerable, Action<T> fn, Func<object, T> cast)
        {
            if (enumerable == null)
                return;

            var enumerator = enumerable.GetEnumerator();

            while (enumerator.MoveNext())
                fn(cast(enumerator.Current));
        }

        public static void IterWithBreak<T>(this IEnumerable enumerable, Func<T, IterBreakOption> fn)
        {
            if (enumerable == null)
                return;

            var enumerator = enumerable.GetEnumerator();
            using var disposableEnumerator = enumerator as IDisposable;

            // Stops at the first Break; later elements are never passed to fn.
            while (enumerator.MoveNext())
                if (fn((T)enumerator.Current) == IterBreakOption.Break)
                    break;
        }

        public static async Task IterAsync<T>(this IEnumerable enumerable, Func<T, Task> fn)
        {
            if (enumerable == null)
                return;

            var enumerator = enumerable.GetEnumerator();

            // Each call is awaited before the next element is fetched, so the calls run one after
            // another, not concurrently.
            while (enumerator.MoveNext())
                await fn((T)enumerator.Current);
        }
    }
}
