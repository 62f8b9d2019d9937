using System.Collections.Generic;

namespace QuavoNia.Core.Aggregate
{
    /// <summary>
    /// The aggregate has an identity that is used to combine with each instance, as well as a list of items for which to do the combination.
    /// </summary>
    public struct Aggregate
    {
        /// <summary>
        /// Constructor creates an aggregate with its required members
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="items"></param>
        public Aggregate(ICombinable identity, List<ICombinable> items)
        {
            // The struct keeps a reference to the given list, so changes made to it are visible
            // to every copy of this aggregate.
            Identity = identity;
            Items = items;
        }

        /// <summary>
        /// The identity
        /// </summary>
        public ICombinable Identity { get; }

        /// <summary>
        /// A list of combinables
        /// </summary>
        public List<ICombinable> Items { get; }
    }
}
