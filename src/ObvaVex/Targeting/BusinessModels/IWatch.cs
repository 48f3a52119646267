using System;
using System.Collections.Generic;

namespace ObvaVex.Targeting.BusinessModels
{
    /// <summary>
    /// Represents the watch of a device variable: it reads and writes the value, and while
    /// monitored reports each new value.
    /// </summary>
    public interface IWatch
    {
        /// <summary>
        /// Occurs when a new value is read.
        /// </summary>
        event EventHandler<WatchValue> ValueChanged;

        /// <summary>
        /// Gets the data kind of the value.
        /// </summary>
        DataKind DataKind { get; }

        /// <summary>
        /// Gets the capacity of the value, in characters for the string kinds.
        /// </summary>
        int Capacity { get; }

        /// <summary>
        /// Gets or sets if the value is read periodically from the device.
        /// </summary>
        bool IsMonitored { get; set; }

        /// <summary>
        /// Gets the values read, oldest first.
        /// </summary>
        IReadOnlyList<WatchValue> Values { get; }

        /// <summary>
        /// Gets if a write only queues the value, which reaches the device later (the NFC tag's, at the next write request).
        /// </summary>
        bool QueuesWrite => false;

        /// <summary>
        /// Reads the value from the device.
        /// </summary>
        /// <param name="value">The value read, or null.</param>
        /// <returns>True if the value was read, otherwise false.</returns>
        bool Read(out ValueUnion? value);

        /// <summary>
        /// Writes a value to the device.
        /// </summary>
        /// <param name="value">The value to write.</param>
        /// <returns>True if the value was written, otherwise false.</returns>
        bool Write(ValueUnion value);
    }
}
