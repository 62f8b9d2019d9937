/*
 * Extension methods that express branching, throwing and null checks as chained calls on a bool or
 * on a value. Most overloads treat a null delegate as "do nothing" and fall back to returning the
 * input or a default. If is the only one that rejects null branches with ArgumentNullException.
 */
using System;

namespace QuavoNia.Core.FlowControl
{
    public static class IfThenElseFunctions
    {
        public static void IfTrueThrow(this bool predicate, Exception ex)
        {
            // A null exception suppresses the throw even when predicate is true.
            if (predicate && ex != null)
            {
                throw ex;
            }
        }

        public static void IfTrueThrow(this bool predicate, string message)
        {
            // A null, empty or whitespace message also suppresses the throw; otherwise a plain
            // Exception carries the message.
            if (predicate && !string.IsNullOrWhiteSpace(message))
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Both IfFalseThrow overloads negate the predicate and reuse IfTrueThrow, so the same null
        /// and blank rules apply.
        /// </summary>
        public static void IfFalseThrow(this bool predicate, Exception ex) => IfTrueThrow(!predicate, ex);

        public static void IfFalseThrow(this bool predicate, string message) => IfTrueThrow(!predicate, message);

        public static void IfTrueThen(this bool predicate, Action onTrue)
        {
            if (predicate && onTrue != null)
            {
                onTrue();
            }
        }

        public static T IfTrueThen<T>(this bool predicate, Func<T> onTrue, Func<T> onFalse)
        {
            // A true predicate with a null onTrue falls through to onFalse, just like a false
            // predicate.
            if (predicate && onTrue != null)
            {
                return onTrue();
            }
            return onFalse();
        }

        public static void IfTrueThenElse(this bool predicate, Action onTrue, Action onFalse)
        {
            if (predicate && onTrue != null)
            {
                onTrue();
            }
            else
            {
                onFalse();
            }
        }

        public static void IfFalseThen(this bool predicate, Action onFalse)
        {
            if (!predicate && onFalse != null)
            {
                onFalse();
            }
        }


        /// <summary>
        /// Returns obj unchanged when the predicate is false or onTrue is null, so the call can sit
        /// in a chain without changing the value.
        /// </summary>
        public static T IfTrueThen<T>(this T obj, Func<T, bool> predicate, Func<T, T> onTrue)
        {
            if (predicate(obj) && onTrue != null)
            {
                return onTrue(obj);
            }
            return obj;
        }

        /// <summary>
        /// This predicate takes no argument, and onTrue builds a replacement value without seeing
        /// obj.
        /// </summary>
        public static T IfTrueThen<T>(this T obj, Func<bool> predicate, Func<T> onTrue)
        {
            if (predicate() && onTrue != null)
            {
                return onTrue();
            }
            return obj;
        }

        public static void IfTrueThenElse<T>(this T obj, bool predicate, Action<T> onTrue, Action<T> onFalse)
        {
            if (predicate)
            {
                onTrue?.Invoke(obj);
            }
            else
            {
                onFalse?.Invoke(obj);
            }
        }

        public static void IfTrueThenElse<T>(this T obj, Func<T, bool> predicate, Action<T> onTrue, Action<T> onFalse) => IfTrueThenElse(obj, predicate(obj), onTrue, onFalse);

        public static TU IfTrueThenElse<T, TU>(this T obj, Func<T, bool> predicate, Func<T, TU> onTrue, Func<T, TU> onFalse) => predicate(obj) ? onTrue(obj) : onFalse(obj);

        /// <summary>
        /// Whichever branch is chosen, a null delegate for it makes the method return obj
        /// unchanged.
        /// </summary>
        public static T IfTrueThenElse<T>(this T obj, bool predicate, Func<T, T> onTrue, Func<T, T> onFalse)
        {
            if (predicate)
            {
                if (onTrue != null)
                {
                    return onTrue(obj);
                }
            }
            else
            {
                if (onFalse != null)
                {
                    return onFalse(obj);
                }
            }
            return obj;
        }

        /// <summary>
        /// With no usable branch the result is default(T), for example 0 for int or null for a
        /// reference type.
        /// </summary>
        public static T IfTrueThenElse<T>(this bool predicate, Func<T> onTrue, Func<T> onFalse)
        {
            if (predicate)
            {
                if (onTrue != null)
                {
                    return onTrue();
                }
            }
            else
            {
                if (onFalse != null)
                {
                    return onFalse();
                }
            }
            return default(T);
        }



        /// <summary>
        /// For a non-nullable value type such as int, obj != null is always true, so onTrue always
        /// runs and the null variants below never take their true branch.
        /// </summary>
        public static void IfNotNullThenElse<T>(this T obj, Action<T> onTrue, Action<T> onFalse) => IfTrueThenElse(obj, obj != null, onTrue, onFalse);
        public static void IfNotNullThen<T>(this T obj, Action<T> onTrue) => IfTrueThenElse(obj, obj != null, onTrue, null);


        public static void IfNullThenElse<T>(this T obj, Action<T> onTrue, Action<T> onFalse) => IfTrueThenElse(obj, obj == null, onTrue, onFalse);
        public static void IfNullThen<T>(this T obj, Action<T> onTrue) => IfTrueThenElse(obj, obj == null, onTrue, null);

        /// <summary>
        /// Whitespace-only input counts as empty, so "  " skips fn, while " a " is passed with its
        /// spaces intact.
        /// </summary>
        public static void IfNotNullOrEmpty(this string input, Action<string> fn)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
            }
            else
            {
                fn(input);
            }
        }


        /// <summary>
        /// Unlike the overloads above, both branch delegates are checked before predicate is
        /// evaluated, and a null one raises ArgumentNullException.
        /// </summary>
        public static TU If<T, TU>(this T obj, Func<T, bool> predicate, Func<T, TU> onTrue, Func<T, TU> onFalse)
        {
            if (onTrue == null)
            {
                throw new ArgumentNullException(nameof(onTrue));
            }
            if (onFalse == null)
            {
                throw new ArgumentNullException(nameof(onFalse));
            }
            return predicate(obj) ? onTrue(obj) : onFalse(obj);
        }
    }
}
