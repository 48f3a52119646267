using System;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// An event for the connection status.
    /// </summary>
    public class ConnectionStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets if there is an active internet connection.
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
