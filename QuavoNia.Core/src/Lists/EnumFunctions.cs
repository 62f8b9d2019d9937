/*
 * Turns an enum type into an array of name and value pairs, in the order Enum.GetValues returns
 * its members, which is sorted by underlying value.
 */
using System;
using System.Linq;

namespace QuavoNia.Core.Lists
{
    public static class EnumFunctions
    {
        public struct EnumDescriptor
        {
            public string Name;
            public int Value;
        }

        /// <summary>
        /// Value is the member's position, not its number: for an enum with A = 5 and B = 9 this
        /// yields A with 0 and B with 1.
        /// </summary>
        public static EnumDescriptor[] EnumToArray<T>()
        {
            return Enum.GetValues(typeof(T))
                       .Cast<T>()
                       .Select((it, i) => new EnumDescriptor
                       {
                           Name = it.ToString(), Value = i
                       })
                       .ToArray();
        }

        /// <summary>
        /// Value is the member's actual number, so A = 5 and B = 9 yield 5 and 9. Convert.ToInt32
        /// throws OverflowException for a value outside int's range.
        /// </summary>
        public static EnumDescriptor[] EnumToArrayWithValues<T>()
        {
            return Enum.GetValues(typeof(T))
                       .Cast<T>()
                       .Select((it, i) => new EnumDescriptor
                       {
                           Name = it.ToString(), Value = Convert.ToInt32(it)
                       })
                       .ToArray();
        }
    }
}
