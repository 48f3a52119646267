namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Delegate called to report the download progress
    /// </summary>
    public delegate bool OnDownloadProcessDelegate(DownloadProcessInfo info);
}
