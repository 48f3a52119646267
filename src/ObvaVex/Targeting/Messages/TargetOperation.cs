namespace ObvaVex.Targeting.Messages
{
    /// <summary>
    /// Operations announced by a <see cref="TargetMessage"/>.
    /// </summary>
    public enum TargetOperation
    {
        /// <summary>
        /// A target has been added to the targets list.
        /// </summary>
        Add,
        /// <summary>
        /// A target has become the active target.
        /// </summary>
        Activate,
        /// <summary>
        /// A target is no longer the active target.
        /// </summary>
        Deactivate,
        /// <summary>
        /// The active target is about to change; the message carries the current one.
        /// </summary>
        BeforeTargetChange,
        /// <summary>
        /// The active target has changed; the message carries the new one.
        /// </summary>
        AfterTargetChange,
        /// <summary>
        /// The target is about to synchronize with the device.
        /// </summary>
        BeforeTargetUpdate,
        /// <summary>
        /// The target has synchronized with the device.
        /// </summary>
        AfterTargetUpdate,
        /// <summary>
        /// The target has connected to the device. A receiver sets CancelOperation to have the
        /// target disconnect again.
        /// </summary>
        Connection,
        /// <summary>
        /// The target is about to disconnect, and is still online.
        /// </summary>
        BeforeDisconnection,
        /// <summary>
        /// The target has disconnected.
        /// </summary>
        AfterDisconnection,
        /// <summary>
        /// A full download to the device is about to start.
        /// </summary>
        BeforeFullDownload,
        /// <summary>
        /// A full download to the device has ended.
        /// </summary>
        AfterFullDownload,
        /// <summary>
        /// The target is connected.
        /// </summary>
        Connected,
        /// <summary>
        /// The target is disconnecting.
        /// </summary>
        Disconnecting,

        // Other names of the operations above
        Connect = Connection,
        Disconnect = AfterDisconnection,
        Disconnection = AfterDisconnection
    }
}
