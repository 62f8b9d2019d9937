/*
 * Reports whether an action was executed, with no result value.
 */
namespace QuavoNia.Core.FlowControl
{
    public struct ConditionalExecuteAction
    {
        public bool Executed;
    }
}
