/*
 * Extension methods for first-match-wins execution chains. Each ExecuteIf runs its delegate only
 * if no earlier call in the chain has run one and its own predicate is true. The function variant
 * keeps the result, which GetResult reads or replaces with a default.
 */
using System;

namespace QuavoNia.Core.FlowControl
{
    public static class ConditionalExecuteFunctions
    {
        public static ConditionalExecuteFunction<T> ExecuteIf<T>(this ConditionalExecuteFunction<T> conditionalExecuteFunction, bool predicate, Func<T> fn)
        {
            if (conditionalExecuteFunction.Executed || !predicate) return conditionalExecuteFunction;
            // fn is invoked only by the winning call, so later calls whose predicates are true
            // never run. Executed is set after the call, so if fn throws, the chain stays
            // unexecuted.
            conditionalExecuteFunction.Result = fn();
            conditionalExecuteFunction.Executed = true;
            return conditionalExecuteFunction;
        }

        public static ConditionalExecuteAction ExecuteIf(this ConditionalExecuteAction conditionalExecute, bool predicate, Action action)
        {
            if (conditionalExecute.Executed || !predicate) return conditionalExecute;
            action();
            conditionalExecute.Executed = true;
            return conditionalExecute;
        }

        public static T GetResult<T>(this ConditionalExecuteFunction<T> conditionalExecuteFunction, T defaultValue)
            => conditionalExecuteFunction.Executed ? conditionalExecuteFunction.Result : defaultValue;
    }
}
