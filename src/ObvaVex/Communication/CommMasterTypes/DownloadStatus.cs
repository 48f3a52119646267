/*
 * Stages and outcomes reported through DownloadProcessInfo during a download, followed by alias
 * names that map onto the same values.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public enum DownloadStatus
    {
        Init,
        Starting,
        BinaryLoaded,
        WaitingForDownloadPermission,
        WaitingForDownloadPermissionBypass,
        WaitingForDownloadPermissionAllowed,
        WaitingForDownloadPermissionDenied,
        ReadyToStart,
        DownloadStarted,
        DownloadProgress,
        Downloaded,
        DownloadCompleted,
        ApplicationLoaded,
        ApplicationStarting,
        ApplicationStarted,
        DownloadSuccess,
        DownloadFailed,
        DownloadEnded,
        FinalOperations,
        Abort,
        CurrentOperation,
        Error,
        Disconnecting,

        // Other names of the states above
        TotalSize = BinaryLoaded,
        /// <summary>
        /// The four Election names equal the WaitingForDownloadPermission states. A switch
        /// therefore cannot list an alias and its target as separate cases, because they are
        /// duplicate labels.
        /// </summary>
        ElectionRequested = WaitingForDownloadPermission,
        ElectionRequestedWait = WaitingForDownloadPermissionBypass,
        ElectionAccepted = WaitingForDownloadPermissionAllowed,
        ElectionRefused = WaitingForDownloadPermissionDenied,
        /// <summary>
        /// Create and Erasing both equal DownloadStarted, so a received status cannot tell these
        /// three apart.
        /// </summary>
        Create = DownloadStarted,
        Erasing = DownloadStarted,
        Write = DownloadProgress,
        WritingDataBlock = DownloadProgress,
        Finalize = DownloadCompleted,
        /// <summary>
        /// Disconnected equals DownloadEnded. Disconnecting is a separate value.
        /// </summary>
        Disconnected = DownloadEnded,
        ShutdownCompleted = FinalOperations,
        Cancelled = Abort,
        Labels = CurrentOperation,
        Failed = Error
    }
}
