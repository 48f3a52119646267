using System;
using System.Collections.Generic;

namespace ObvaVex.Collections
{
    /// <summary>
    /// Represents LIFO (last-in-first-out) stack of tupple(two) objects.
    /// </summary>
    public class TupleStack<T1, T2> : Stack<Tuple<T1, T2>>
    {
        public void Push(T1 item1, T2 item2)
        {
            Push(new Tuple<T1, T2>(item1, item2));
        }
    }
}
