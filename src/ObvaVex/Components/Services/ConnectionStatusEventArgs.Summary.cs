using System;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// An event for the connection status.
    /// </summary>
    public partial class ConnectionStatusEventArgs : EventArgs
    {
    }
}
