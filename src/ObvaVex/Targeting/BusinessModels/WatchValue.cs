using System;

namespace ObvaVex.Targeting.BusinessModels
{
    /// <summary>
    /// A value read by a <see cref="IWatch"/>, with the time it was read.
    /// </summary>
    public class WatchValue : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the time the value was read.
        /// </summary>
        public DateTime Time { get; }

        /// <summary>
        /// Gets the value read.
        /// </summary>
        public ValueUnion? Value { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="time">The <see cref="Time"/> value.</param>
        /// <param name="value">The <see cref="Value"/> value.</param>
        public WatchValue(DateTime time, ValueUnion? value)
        {
            this.Time = time;
            this.Value = value;
        }

        #endregion
    }
}
