using System.Linq;

namespace QuavoNia.Core.Aggregate
{
    /// <summary>
    /// Aggregation Functions
    /// </summary>
    public static class AggregatorFunctions
    {
        /// <summary>
        /// Totals a collection of items in the aggregate by combining them with the identity for the seed value.
        /// </summary>
        /// <param name="aggregate"></param>
        /// <returns></returns>
        public static ICombinable Total(this Core.Aggregate.Aggregate aggregate)
        {
            // A copy of the caller's list, so the identity is never appended to Items itself.
            var items = aggregate.Items.ToList();
            items.Add(aggregate.Identity);
            // The identity is combined last; with an empty item list the result is just the
            // identity.
            return items.Aggregate((item1, item2) => item1.CombineWith(item2));
        }

    }
}
