using System;
using System.Collections.Generic;

namespace ObvaVex.Collections
{
    /// <summary>
    /// Represents a strongly typed list of pairs that can be accessed by index.
    /// </summary>
    public class TupleList<T1, T2> : List<Tuple<T1, T2>>
    {
        public void Add(T1 item1, T2 item2)
        {
            Add(Tuple.Create(item1, item2));
        }
    }
}
