/*
 * Records whether a function was executed, together with its result.
 */
namespace QuavoNia.Core.FlowControl
{
    public struct ConditionalExecuteFunction<T>
    {
        public bool Executed;

        public T Result;
    }
}
