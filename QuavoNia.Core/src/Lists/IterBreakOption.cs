/*
 * Tells an iteration to go on to the next item or to stop.
 */
namespace QuavoNia.Core.Lists
{
    public enum IterBreakOption
    {
        Continue,

        Break
    }
}
