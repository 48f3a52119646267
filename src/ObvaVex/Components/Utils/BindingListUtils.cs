/*
 * Edits a BindingList in place, through removals and insertions, until it matches a new sequence
 * in order. Entries that are already present are kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObvaVex.Components.Utils
{
    public static class BindingListUtils
    {
        /// <summary>
        /// Actualiza la colección de items de forma a que sea igual que la lista
        /// entregada, rescatando los items que todavía siguen estando.
        /// </summary>
        public static void Update<T>(BindingList<T> currentList, IEnumerable<T> newList)
            where T : class
        {
            // index is where the next item of newList belongs; every entry before it already
            // matches.
            int index = 0;
            foreach (T item in newList)
            {
                int search = -1;
                // Items are compared by reference, because with T constrained to class, == on a
                // generic T is reference equality.
                for (int idx = Math.Max(0, index); idx < currentList.Count; idx++)
                    if (currentList[idx] == item)
                    {
                        search = idx;
                        break;
                    }
                if ((search >= 0) && (search < currentList.Count))
                {
                    // Removes the entries between index and the match, so the match moves to
                    // index. For example, with current [A,B,C] and new [C], C is found at 2, then
                    // B and A are removed.
                    for (int idx = search - 1; idx >= index; idx--)
                        currentList.RemoveAt(idx);
                }
                else if ((index >= 0) && (index < currentList.Count))
                    currentList.Insert(index, item);
                else
                    currentList.Add(item);
                index++;
            }
            // Anything left past the last placed item is not in newList, so it is trimmed from the
            // end.
            for (int idx = currentList.Count - 1; idx >= index; idx--)
                currentList.RemoveAt(idx);
        }
    }
}
