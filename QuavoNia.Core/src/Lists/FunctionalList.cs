/*
 * An immutable-looking singly linked list built from Head, Tail and an IsEmpty flag. The
 * terminator is an empty node, not null. FunctionalList holds the construction helpers, and
 * ofEnumerable builds a list front to back by keeping a pointer to the last node and growing it
 * through AddTail.
 */
using System.Collections.Generic;

namespace QuavoNia.Core.Lists
{
    public class FunctionalList<T>
    {
        public T Head { get; private set; }
        public bool IsEmpty { get; private set; }
        public FunctionalList<T> Tail { get; private set; }

        public FunctionalList()
        {
            // Head and Tail stay at their defaults here; IsEmpty is the only marker of the
            // terminator node.
            IsEmpty = true;
        }

        public FunctionalList(T head, FunctionalList<T> tail)
        {
            IsEmpty = false;
            Head = head;
            Tail = tail;
        }

        public FunctionalList(T head)
        {
            IsEmpty = false;
            Head = head;
            Tail = FunctionalList.Empty<T>();
        }

        /// <summary>
        /// Replaces any existing Tail with a new one-element list and returns that new node, so the
        /// caller can keep appending to it.
        /// </summary>
        public FunctionalList<T> AddTail(T value) => Tail = FunctionalList.Cons(value, FunctionalList.Empty<T>());
    }

    public static class FunctionalList
    {
        public static FunctionalList<T> Empty<T>() => new FunctionalList<T>();

        public static FunctionalList<T> Cons<T>(T head, FunctionalList<T> tail) => new FunctionalList<T>(head, tail);

        public static FunctionalList<T> Cons<T>(T head) => new FunctionalList<T>(head, Empty<T>());

        public static FunctionalList<T> ofEnumerable<T>(this IEnumerable<T> input)
        {
            if (input == null) return new FunctionalList<T>();
            // head stays fixed on the first node while tail walks forward to the last node.
            FunctionalList<T> head = null;
            FunctionalList<T> tail = null;
            EnumeratorFunctions.Iter<T>(
                input,
                value =>
                {
                    // For input 1, 2, 3: the first value makes node 1 as both head and tail. Value
                    // 2 hangs node 2 off node 1 and moves tail to it, and value 3 does the same.
                    // The result is 1 -> 2 -> 3 -> empty.
                    if (tail == null)
                    {
                        head = Cons(value);
                        tail = head;
                    }
                    else
                    {
                        tail = tail.AddTail(value);
                    }
                });
            // If the callback never ran, head is still null, so an empty sequence yields an empty
            // list, as null input does.
            return head ?? new FunctionalList<T>();
        }
    }
}
