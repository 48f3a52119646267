using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Parallel utils
    /// </summary>
    public class ParallelUtils
    {
        /// <summary>
        /// Executes a program loop in which iterations may run in parallel
        /// </summary>
        /// <param name="condition">Loop condition</param>
        /// <param name="body">Action</param>
        public static void While(Func<bool> condition, Action body)
        {
            Parallel.ForEach(IterateUntilFalse(condition), ignored => body());
        }

        /// <summary>
        /// Iterate until false
        /// </summary>
        /// <param name="condition">Condition</param>
        private static IEnumerable<bool> IterateUntilFalse(Func<bool> condition)
        {
            while (condition()) { yield return true; }
        }
    }
}
