using System;
using System.Collections.Generic;

namespace ObvaVex.Collections
{
    /// <summary>
    /// Represents a strongly typed tupple, list of objects that can be accessed by index.  
    /// It provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class TupleList<T1, T2, T3> : List<Tuple<T1, T2, T3>>
    {
        public void Add(T1 item1, T2 item2, T3 item3)
        {
            Add(Tuple.Create(item1, item2, item3));
        }

        public void Remove(T1 item1, T2 item2, T3 item3)
        {
            Remove(Tuple.Create(item1, item2, item3));
        }
    }
}
