/*
 * Wraps a KeyValuePair with settable items. Each setter builds a new pair from the new value and
 * the current other item, so (1, "a") with Item1 set to 5 becomes (5, "a").
 */
namespace ObvaVex.Utils
{
    using System.Collections.Generic;

    public class ValuePair<T1, T2>
    {
        private KeyValuePair<T1, T2> pair;

        public T1 Item1
        {
            get
            {
                return pair.Key;
            }

            set
            {
                pair = new KeyValuePair<T1, T2>(value, Item2);
            }
        }

        public T2 Item2
        {
            get
            {
                return pair.Value;
            }

            set
            {
                pair = new KeyValuePair<T1, T2>(Item1, value);
            }
        }

        public ValuePair(KeyValuePair<T1, T2> pair)
        {
            this.pair = pair;
        }

        public ValuePair(T1 item1, T2 item2)
        {
            this.pair = new KeyValuePair<T1, T2>(item1, item2);
        }
    }
}
