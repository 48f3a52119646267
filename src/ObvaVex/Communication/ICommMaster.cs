/*
 * Device-level protocol contract built on an ICommChannel. It covers connection and session data,
 * device information, memory reads and writes, periodic memory sampling, task control,
 * breakpoints, profiling, file transfer, passwords and runtime options. Most operations return a
 * string and pass their data back through out parameters. Connection changes are reported through
 * the events rather than through return values.
 */
using System;
using System.Collections.Generic;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Generic Device Communication Interface
    /// </summary>
    public interface ICommMaster : IDisposable
    {
        /// <summary>
        /// OnTransmission is the only event here that carries a payload, an Err value.
        /// </summary>
        event EventHandler OnConnection;
        event EventHandler OnConnectionAlive;
        event EventHandler OnConnectionClose;
        event EventHandler OnConnectionLost;
        event EventHandler<Err> OnTransmission;

        DevID DeviceID { get; set; }
        DevVer DeviceVer { get; set; }
        DevInfo DeviceInfo { get; set; }
        DevFlags DeviceFlags { get; }
        ushort SessionID { get; }
        ushort CompatibilityMajorVersion { get; }
        ushort CompatibilityMinorVersion { get; }
        bool CompatibilityCpu64Bit { get; }
        ICommChannel Channel { get; }
        CommissioningCrcInfo CommissioningCrcInfo { get; }
        ContainerInfo ContainerInfo { get; }
        string PasswordConnection { get; }



        #region Connection

        /// <summary>
        /// The password defaults to empty and the buffer size to 0. A warning comes back separately
        /// from the returned string, so callers need to check both.
        /// </summary>
        string Connect(out string warning, string password = "", int maxTransmissionBufferSize = 0);
        string Disconnect();

        int ExtimatedTimeToEmptyCommQueue();

        /// <summary>
        /// subtractExtra defaults to 0. It lets a caller reserve room for its own bytes out of the
        /// limit.
        /// </summary>
        int GetMaxSendSize(int subtractExtra = 0);
        int GetMaxReceiveSize(int subtractExtra = 0);

        bool IsConnected();
        bool IsAppRunning();

        void ExectuteSafeProtoAction(Action action);
        #endregion

        #region Device Information

        string GetCompatibilityInfo(out CompatibilityInfo info);
        string GetRTInfo();
        string GetDevStatus(out DeviceStatus status);
        string GetProjectInfo(out ProjectInfo projectInfo);
        string GetFwVer(out FwVer ver);
        string GetDeviceLog(ushort bytes, out String log);
        string GetSysErrLog(out SysErrLog log);
        string GetDataLog(uint offset, uint size, out byte[] data);
        MemoryInfo MemoryInfo { get; }
        #endregion

        #region Device Memory

        string GetMemoryInfo();

        string GetMemory(uint address, uint size, out byte[] memory);
        string GetMemoryMulti(List<MemorySectionInfo> sections, out List<byte[]> memory);
        string SetMemory(uint address, uint size, byte[] memory);
        string SetMemoryMulti(List<MemorySectionInfo> sections);
        string SetMemoryBitMulti(List<MemorySectionInfo> sections);

        /// <summary>
        /// The outcome comes back both as the returned string and as the success flag. doLock false
        /// selects unlock.
        /// </summary>
        string SetLock(uint address, uint mask, bool doLock, out bool success);

        #endregion

        #region Periodic Task

        /// <summary>
        /// The parameters tie these calls together. The section count and largest read size are set
        /// first, each section index is then filled by SetMemoryAreasForPeriodic, and data is read
        /// back with GetMemoryForPeriodic using the same index.
        /// </summary>
        string InitMemoryAreasForPeriodic(ushort sectionsCount, uint maxGetSize);
        string SetMemoryAreasForPeriodic(ushort sectionIndex, List<MemorySectionInfo> sections);
        string GetMemoryStatusForPeriodic(out ushort taskCounter);
        string GetMemoryForPeriodic(ushort sectionIndex, uint memoryToReadSize, out byte[] memory);

        #endregion

        #region Task Command

        /// <summary>
        /// nTask selects one task; the plural calls take a count and fill arrays through out
        /// parameters.
        /// </summary>
        string GetTaskInfo(int nTask, out TaskInfo taskInfo);
        string GetTasksInfo(int nTasks, out TaskInfoEx[] tasksInfo);
        string GetTasksStatus(int nTasks, out TaskInfo[] tasksInfo);
        string GetTaskMonitor(int nTasks, out TaskMonitorInfo[] monitorsInfo);

        string InitTaskMonitor();
        /// <summary>
        /// cmd is a plain int; the overload below also passes a breakpoint.
        /// </summary>
        string TaskCommand(int nTask, int cmd);
        string TaskCommand(int nTask, int cmd, CommandBreakPoint breakPoint);
        string GetContext(int taskId, out int taskStatus, out TaskContext[] taskContexts);
        /// <summary>
        /// lowID and hiID give a range of POU ids; the entry points come back as a uint array.
        /// </summary>
        string GetPouEntryPoint(int lowID, int hiID, out uint[] pous);
        string ClearApp();
        string LoadApp(AppStartMode startMode);
        string StartApp(AppStartMode startMode);
        /// <summary>
        /// delay defaults to 0.
        /// </summary>
        string Shutdown(uint delay = 0);

        #endregion

        #region IDEEvents

        /// <summary>
        /// Start and End take the same EventIds value to open and close an operation.
        /// GetIDESemaphore reports the resulting states as an array.
        /// </summary>
        string StartIDEEvent(EventIds ev);
        string EndIDEEvent(EventIds ev);
        string GetIDESemaphore(out SemaphoreStates[] semaphores);

        #endregion

        #region BreakPoint

        /// <summary>
        /// The returned id is the handle later passed, as a ushort, to RemoveBreakpoints,
        /// ChangeEnableBreakpoint and both hit counter calls.
        /// </summary>
        string SetBreakpoint(BreakPointInfo info, out ushort id);
        /// <summary>
        /// Takes both the data breakpoint settings and the common breakpoint settings.
        /// </summary>
        string SetDataBreakpoint(DataBreakPointInfo dinfo, BreakPointInfo info, out ushort id);
        string RemoveBreakpoints(ushort[] indexToRemove);
        /// <summary>
        /// Enables and disables breakpoints in one call, using two separate index arrays.
        /// </summary>
        string ChangeEnableBreakpoint(ushort[] indexToEnable, ushort[] indexToDisable);
        string GetBreakpointHitCounter(ushort[] breakpointIndexes, out CommandBreakPoint[] breakPoints);
        string SetBreakpointHitCounter(ushort indexBreakpoint, uint value);

        #endregion

        #region Profiling
        /// <summary>
        /// Availability is reported through ProfilingStartStatus. GetProfiling later returns the
        /// per-POU results and the mode in use.
        /// </summary>
        string StartProfiling(out ProfilingStartStatus statusProfiling, ProfilingMode mode);
        string StopProfiling();
        string GetProfiling(out PouProfile[] pous, out ProfilingMode mode);
        #endregion

        #region File Transmission

        /// <summary>
        /// The whole download is driven by one settings object, which also carries the progress
        /// callback.
        /// </summary>
        string FullDownloadProcedure(FullDownloadSettings settings);
        /// <summary>
        /// NeedAbort lets the caller request cancellation, and UploadProcess receives two ints of
        /// progress. code, subCode, subOffset and subSize default to 0.
        /// </summary>
        string FullUpload(UploadTypes uploadType, out byte[] filecontent, Func<bool> NeedAbort, Action<int, int> UploadProcess, int code = 0, int subCode = 0, int subOffset = 0, int subSize = 0);

        /// <summary>
        /// An online change carries its list of changes, a compilation Guid and two CRCs. It
        /// reports progress through the same delegate type as the full download.
        /// </summary>
        string OnLineChanges(List<OnLineChangeInfo> changes, Guid compilationId, uint binaryCrc, uint sourcesCrc, OnDownloadProcessDelegate DownloadProgress);
        #endregion

        #region Password
        string ChangePassword(PasswordType type, ushort id, string oldPassword, string newPassword);
        #endregion

        /// <summary>
        /// Values are passed as object, so the runtime type of value has to suit the given
        /// RTOptions id.
        /// </summary>
        string GetRTOption(RTOptions id, out object value);
        string SetRTOption(RTOptions id, object value);
    }
}
