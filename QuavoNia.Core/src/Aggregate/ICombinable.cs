/*
 * Contract for items that merge with another item into a combined result.
 */
namespace QuavoNia.Core.Aggregate
{
    public interface ICombinable
    {
        ICombinable CombineWith(ICombinable item);
    }
}
