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
        Error
    }
}
