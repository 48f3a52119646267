namespace ObvaVex.Communication
{
    using ObvaVex.Communication.CommMasterTypes;
    using System;
    using System.Collections.Generic;

    public class CommMasterSnapshot : DisposableEntity, ICommMaster, IDisposable
    {
        private Communication.CommMasterTypes.DeviceSnapshot snapshot;
        private MemoryInfo memoryInfo;
        private string snapShotFilename, binaryFilename;

        public event EventHandler OnConnection;
        public event EventHandler OnConnectionClose;
        public event EventHandler OnConnectionAlive;
        public event EventHandler OnConnectionLost;
        public event EventHandler<Err> OnTransmission;
        public static class Constants
        {
            public const ushort CompatibilityMajorVersion = 1;
            public const ushort CompatibilityMinorVersion = 1;
            public const bool   CompatibilityCpu64Bit     = false;
            public const int    StatusBreak               = 6;
            public const int    SIZE_1MB                  = 1048576; //1MB
            public const int    EXTIMATED_TIME_TO_EMPTY_COMM_QUEUE = 1000; //ms
        }

        //==================================================================================================
        // Communication parameters
        //==================================================================================================

        public ushort   CompatibilityMajorVersion { get { return Constants.CompatibilityMajorVersion; } }
        public ushort   CompatibilityMinorVersion { get { return Constants.CompatibilityMinorVersion; } }
        public bool     CompatibilityCpu64Bit     { get { return Constants.CompatibilityCpu64Bit; } }
        
       //==================================================================================================
        /// <summary>
        /// DeviceID
        /// </summary>
        public Communication.CommMasterTypes.DevID DeviceID { get; set; }

        /// <summary>
        /// DeviceVersion
        /// </summary>
        public Communication.CommMasterTypes.DevVer DeviceVer { get; set; }

        /// <summary>
        /// DeviceInfo
        /// </summary>
        public Communication.CommMasterTypes.DevInfo DeviceInfo { get; set; }

        /// <summary>
        /// DeviceFlags
        /// </summary>
        public Communication.CommMasterTypes.DevFlags DeviceFlags { get; private set; }

        /// <summary>
        /// Communication Session ID
        /// </summary>
        public ushort SessionID { get; private set; }

        /// <summary>
        /// Current snapshot
        /// </summary>
        public Communication.CommMasterTypes.DeviceSnapshot Snapshot { get { return this.snapshot; } }

        /// <summary>
        /// ICommChannel
        /// </summary>
        public ICommChannel Channel { get; }

        //==================================================================================================

        //==================================================================================================
        // COMMUNICATION common functions
        //==================================================================================================

        /// <summary>
        /// Commissioning CRC Info
        /// </summary>
        public Communication.CommMasterTypes.CommissioningCrcInfo CommissioningCrcInfo
        {
            get { return new Communication.CommMasterTypes.CommissioningCrcInfo(); }
        }

        public Communication.CommMasterTypes.ContainerInfo ContainerInfo
        {
            get { return new Communication.CommMasterTypes.ContainerInfo(); }
        }

        public string PasswordConnection
        {
            get { return null; }
        }

        /// <summary>
        /// CommMasterSnapshot
        /// </summary>
        public CommMasterSnapshot(string snapShotFilename, string binaryFilename = null)
        {
            this.snapShotFilename = snapShotFilename;
            this.binaryFilename = binaryFilename;
        }

        /// <summary>
        /// Get Compatibility Info
        /// </summary>
        public string GetCompatibilityInfo(out CompatibilityInfo info)
        {
            CompatibilityInfo.CompatibilityFlags cpuBit = 0;

            info = new CompatibilityInfo(
                Constants.CompatibilityMajorVersion,
                Constants.CompatibilityMinorVersion,
                cpuBit);
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get the info about the device from the snapshot
        /// </summary>
        /// <returns>Exit Status</returns>
        public string GetRTInfo()
        {
            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            this.SessionID = 0;

            DeviceID        = this.snapshot.DeviceID;
            DeviceVer       = this.snapshot.DeviceVer;
            DeviceFlags     = this.snapshot.DeviceFlags;
            DeviceInfo      = this.snapshot.DeviceInfo;

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get Device Status
        /// </summary>
        /// <returns>Exit Status</returns>
        public string GetDevStatus(out DeviceStatus status)
        {
            status = new DeviceStatus()
            {
                SessionID = 0
            };
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Get Device Status"));
        }

        /// <summary>
        /// Retrieve the Project Information
        /// </summary>
        /// <param name="projectInfo">Project Information Result structure</param>
        /// <returns>Exit Status</returns>
        public string GetProjectInfo(out ProjectInfo projectInfo)
        {
            projectInfo = new ProjectInfo();

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            projectInfo = snapshot.Project;

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get Firmware Version
        /// </summary>
        public string GetFwVer(out FwVer ver)
        {
            ver = new FwVer();
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Get Device Firmware Version"));
        }

        /// <summary>
        /// Get Device Log
        /// </summary>
        public string GetDeviceLog(ushort bytes, out string log)
        {
            log = "";
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Get Device Log"));
        }

        /// <summary>
        /// Get SysError Log
        /// </summary>
        public string GetSysErrLog(out SysErrLog log)
        {
            log = new SysErrLog();
            return CommErr.GetErrDescr(Err.Ok);
        }

        public string GetDataLog(uint offset, uint size, out byte[] data)
        {
            data = new byte[0];
            return null;
        }

        public MemoryInfo MemoryInfo { get { return this.memoryInfo; } }

        /// <summary>
        /// Get Memory Info
        /// </summary>
        public string GetMemoryInfo()
        {
            memoryInfo = new MemoryInfo();

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            foreach (var seg in snapshot.MemorySegments)
            {
                switch (seg.Type)
                {
                    case DeviceSnapshot.MemorySegmentCode.Constant:
                        memoryInfo.ConstantAddress  = seg.Address;
                        break;

                    case DeviceSnapshot.MemorySegmentCode.Global:
                        memoryInfo.GlobalAddress    = seg.Address;
                        break;

                    case DeviceSnapshot.MemorySegmentCode.Input:
                        memoryInfo.InputAddress     = seg.Address;
                        break;

                    case DeviceSnapshot.MemorySegmentCode.Memory:
                        memoryInfo.MemoryAddress    = seg.Address;
                        break;

                    case DeviceSnapshot.MemorySegmentCode.Output:
                        memoryInfo.OutputAddress    = seg.Address;
                        break;

                    case DeviceSnapshot.MemorySegmentCode.Retain:
                        memoryInfo.RetainAddress    = seg.Address;
                        break;
                }
            }

            return CommErr.GetErrDescr(Err.Ok);
        }

        public string GetMemory(uint address, uint size, out byte[] memory)
        {
            memory = new byte[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            DeviceSnapshot.MemorySegmentInfo? seg = snapshot.GetMemorySegment(address, size);
            if (seg != null)
            {
                memory = new byte[size];
                Buffer.BlockCopy(seg.Value.Dump, (int)(address - seg.Value.Address), memory, 0, (int)size);

                return CommErr.GetErrDescr(Err.Ok);
            }

            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_MemoryNotFound, address, size));
        }

        public string GetMemoryMulti(List<MemorySectionInfo> sections, out List<byte[]> memory)
        {
            memory = new List<byte[]>();

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            foreach(var sect in sections)
            {
                byte[] mem = new byte[sect.Size];
                DeviceSnapshot.MemorySegmentInfo? seg = snapshot.GetMemorySegment(sect.Address, sect.Size);
                if (seg != null)
                {
                    uint relativeAddress = sect.Address - seg.Value.Address;
                    Buffer.BlockCopy(seg.Value.Dump, (int)relativeAddress, mem, 0, (int)sect.Size);
                }
                memory.Add(mem);
            }

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// SetMemory
        /// </summary>
        public string SetMemory(uint address, uint size, byte[] memory)
        {
            return null;
        }

        /// <summary>
        /// SetMemoryMulti
        /// </summary>
        public string SetMemoryMulti(List<MemorySectionInfo> sections)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "SetMemoryMulti"));
        }

        /// <summary>
        /// SetMemoryBitMulti
        /// </summary>
        public string SetMemoryBitMulti(List<MemorySectionInfo> sections)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "SetMemoryBitMulti"));
        }

        /// <summary>
        /// SetLock
        /// </summary>
        /// <param name="address">Memory Area Address</param>
        /// <param name="mask">Mask for Lock-Operation</param>
        /// <param name="doLock">Set Lock</param>
        /// <param name="success">Result of LOCK Procedure</param>
        /// <returns>Exit Status</returns>
        public string SetLock(uint address, uint mask, bool doLock, out bool success)
        {
            success = false;
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "SetLock"));
        }

        /// <summary>
        /// Init memory areas for periodic access
        /// </summary>
        /// <param name="sectionsCount">Count of Sections (1: one area before and after OL change, 2: two areas before and after OL change)</param>
        /// <param name="maxGetSize">maximal size which will be get via periodic get command</param>
        /// <returns>Exit Status</returns>
        public string InitMemoryAreasForPeriodic(ushort sectionsCount, uint maxGetSize)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "InitMemoryAreasForPeriodic"));
        }

        /// <summary>
        /// Set memory areas for periodic access
        /// </summary>
        /// <param name="sectionIndex">Section index (0 or 1)</param>
        /// <param name="sections">Memory Area (Address, Size)</param>
        /// <returns>Exit Status</returns>
        public string SetMemoryAreasForPeriodic(ushort sectionIndex, List<MemorySectionInfo> sections)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "SetMemoryAreasForPeriodic"));
        }

        /// <summary>
        /// Get status information for periodic access to memory areas
        /// </summary>
        /// <param name="taskCounter">RunTime cycle counter for periodic get command</param>
        public string GetMemoryStatusForPeriodic(out ushort taskCounter)
        {
            taskCounter = 0;
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "GetMemoryStatusForPeriodic"));
        }

        /// <summary>
        /// Get memory for periodic mode
        /// </summary>
        /// <param name="sectionIndex">Section index (0 or 1)</param>
        /// <param name="memoryToReadSize">size of memory to read</param>
        /// <param name="memory">Memory (e.g. Input, Output, Memory etc.)</param>
        public string GetMemoryForPeriodic(ushort sectionIndex, uint memoryToReadSize, out byte[] memory)
        {
            memory = null;
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "GetMemoryForPeriodic"));
        }

        //==================================================================================================
        // TASKINFO functions
        //==================================================================================================

        /// <summary>
        /// Get the a single TaskInfo
        /// </summary>
        public string GetTaskInfo(int nTask, out TaskInfo taskInfo)
        {
            taskInfo = new TaskInfo();
            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            taskInfo = snapshot.Tasks[nTask].GetTaskInfo(); 

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get the TaskInfo of all the tasks
        /// </summary>
        public string GetTasksInfo(int nTasks, out TaskInfoEx[] tasksInfo)
        {
            tasksInfo = new TaskInfoEx[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            tasksInfo = snapshot.Tasks;

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get the TasksStatus of all the tasks
        /// </summary>
        public string GetTasksStatus(int nTasks, out TaskInfo[] tasksInfo)
        {
            tasksInfo = new TaskInfo[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            tasksInfo = new TaskInfo[snapshot.Tasks.Length];

            if (nTasks != snapshot.Tasks.Length)
                return CommErr.GetErrDescr(Err.SnapShot_TaskNumberMismatch);

            for (int i = 0; i < snapshot.Tasks.Length; i++)
            {
                tasksInfo[i] = snapshot.Tasks[i].GetTaskInfo();
                tasksInfo[i].Status = Constants.StatusBreak;
            }

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get the TaskLogInfo of all the tasks
        /// </summary>
        public string GetTaskMonitor(int nTasks, out TaskMonitorInfo[] monitorsInfo)
        {
            monitorsInfo = new TaskMonitorInfo[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            monitorsInfo = new TaskMonitorInfo[snapshot.Tasks.Length];

            if (nTasks != snapshot.Tasks.Length)
                return CommErr.GetErrDescr(Err.SnapShot_TaskNumberMismatch);

            for (int i = 0; i < snapshot.Tasks.Length; i++)
                monitorsInfo[i] = snapshot.Tasks[i].GetTaskMonitorInfo();

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Initialize the queue buffer in the runtime
        /// </summary>
        public string InitTaskMonitor()
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Issue a command towards a Task
        /// </summary>
        public string TaskCommand(int nTask, int cmd)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Issue a command towards a Task
        /// </summary>
        public string TaskCommand(int nTask, int cmd, CommandBreakPoint breakPoint)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// GetContext
        /// </summary>
        public string GetContext(int taskId, out int taskStatus, out TaskContext[] taskContexts)
        {
            taskContexts = new TaskContext[0];
            taskStatus = Constants.StatusBreak;

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            if (taskId >= snapshot.TaskContexts.Length)
                return CommErr.GetErrDescr(Err.SnapShot_TaskNumberMismatch);

            taskContexts = snapshot.TaskContexts[taskId];

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get the Task/POU list
        /// </summary>
        public string GetPouEntryPoint(int lowID, int hiID, out uint[] pous)
        {
            pous = new uint[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            pous = new uint[hiID-lowID+1];
            if (snapshot.PouAddresses.Length > hiID)
                Array.Copy(snapshot.PouAddresses, lowID, pous, 0, hiID-lowID+1);

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Clear
        /// </summary>
        public string ClearApp()
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// LoadApp
        /// </summary>
        public string LoadApp(AppStartMode startMode)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// StartApp
        /// </summary>
        public string StartApp(AppStartMode startMode)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Shutdown PLC
        /// </summary>
        /// <param name="delay">Seconds delay</param>
        public string Shutdown(uint delay)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        //==================================================================================================
        // IDE Communication
        //==================================================================================================

        /// <summary>
        /// Start IDE Event
        /// </summary>
        public string StartIDEEvent(EventIds ev)
        {
            return null;
        }

        /// <summary>
        /// End IDE Event
        /// </summary>
        public string EndIDEEvent(EventIds ev)
        {
            return null;
        }

        /// <summary>
        /// Get IDE Semaphores
        /// </summary>
        public string GetIDESemaphore(out SemaphoreStates[] semaphores)
        {
            semaphores = new SemaphoreStates[0];
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Get IDE Semaphores"));
        }

        //==================================================================================================
        // DEBUG functions
        //==================================================================================================

        /// <summary>
        /// Set Breakpoint
        /// </summary>
        public string SetBreakpoint(BreakPointInfo info, out ushort id)
        {
            id = 0;
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Set Breakpoint"));
        }

        /// <summary>
        /// Set DataBreakpoint
        /// </summary>
        public string SetDataBreakpoint(DataBreakPointInfo dinfo, BreakPointInfo info, out ushort id)
        {
            id = 0;
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Set DataBreakpoint"));
        }

        /// <summary>
        /// Remove Breakpoints
        /// </summary>
        public string RemoveBreakpoints(ushort[] indexToRemove)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Enable/Disable list of breakpoints
        /// </summary>
        public string ChangeEnableBreakpoint(ushort[] indexToEnable, ushort[] indexToDisable)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get BreakPoint HitCounter
        /// </summary>
        public string GetBreakpointHitCounter(ushort[] breakpointIndexes, out CommandBreakPoint[] breakPoints)
        {
            breakPoints = new CommandBreakPoint[0];

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            int nBreakPoints = snapshot.BreakPointsHitCounters.Length;

            breakPoints = new CommandBreakPoint[nBreakPoints];

            for (int i = 0; i < nBreakPoints; i++)
                breakPoints[i] = new CommandBreakPoint(
                    snapshot.BreakPointsHitCounters[i].PouId, 
                    0, 
                    snapshot.BreakPointsHitCounters[i].HitCounter);

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Set BreakPoint HitCounter
        /// </summary>
        public string SetBreakpointHitCounter(ushort indexBreakpoint, uint value)
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        //==================================================================================================
        // PROFILING functions
        //==================================================================================================

        /// <summary>
        /// Start Profiling
        /// </summary>
        public string StartProfiling(out ProfilingStartStatus statusProfiling, ProfilingMode mode)
        {
            statusProfiling = ProfilingStartStatus.VM_PROFILING_OK;

            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Stop Profiling
        /// </summary>
        public string StopProfiling()
        {
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Get Profiling
        /// </summary>
        public string GetProfiling(out PouProfile[] pous, out ProfilingMode mode)
        {
            pous = new PouProfile[0];
            mode = ProfilingMode.Exclusive;

            if (snapshot == null)
                return CommErr.GetErrDescr(Err.SnapShot_Invalid);
            if (!snapshot.Valid)
                return snapshot.Error;

            pous = snapshot.ProfilingPous;
            mode = snapshot.ProfilingMode;

            return CommErr.GetErrDescr(Err.Ok);
        }

        //==================================================================================================
        // PROTOCOL functions
        //==================================================================================================

        /// <summary>
        /// Complete sequence for dowload procedure. Calls full dwnl procedure.
        /// </summary>
        public string FullDownloadProcedure(FullDownloadSettings settings)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Full Download Procedure"));
        }

        /// <summary>
        /// Complete procedure to retrieve a file
        /// </summary>
        /// <param name="code">Code of upload (I.e. Application, Project, BootProject, ExtendedCompDirectory, ExtendedComp)</param>
        /// <param name="subCode">Number of file to download (used for Components which are indicated with the code: Code.ExtendedComp)</param>
        /// <param name="subOffset">Offset in bytes to access the file at that offset (used for Components which are indicated with the code: Code.ExtendedComp)</param>
        /// <param name="subSize">Size of the block of the file to get (used for Components which are indicated with the code: Code.ExtendedComp)</param>
        public string FullUpload(UploadTypes uploadType, out byte[] filecontent, Func<bool> NeedAbort, Action<int, int> UploadProcess, int code = 0, int subCode = 0, int subOffset = 0, int subSize = 0)
        {
            filecontent = new byte[0];
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "Full Upload"));
        }

        /// <summary>
        /// Procedure to do OLC: Start/Pause OLC + Download + End OLC + send trigger
        /// </summary>
        public string OnLineChanges(List<OnLineChangeInfo> changes, Guid compilationId, uint binaryCrc, uint sourcesCrc, OnDownloadProcessDelegate DownloadProgress)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "On Line Changes"));
        }

        /// <summary>
        /// ChangePassword
        /// </summary>
        public string ChangePassword(PasswordType type, ushort id, string oldPassword, string newPassword)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.SnapShot_FunctionNotAvailable, "ChangePassword"));
        }

        /// <summary>
        /// Interface for all routines to read runtime options
        /// </summary>
        public string GetRTOption(RTOptions id, out object value)
        {
            value = null;
            return CommErr.GetErrDescr(Err.SnapShot_FunctionNotAvailable);
        }

        /// <summary>
        /// Interface for all routines to set runtime options
        /// </summary>
        public string SetRTOption(RTOptions id, object value)
        {
            return CommErr.GetErrDescr(Err.SnapShot_FunctionNotAvailable);
        }

        /// <summary>
        /// Connect
        /// </summary>
        public string Connect(out string warning, string password = "", int maxTransmissionBufferSize = 0)
        {
            warning = "";

            snapshot = DeviceSnapshot.FromFile(snapShotFilename, binaryFilename);

            if (snapshot != null)
            {
                if (snapshot.Valid)
                {
                    this.GetRTInfo();

                    // Event Management
                    if (OnConnection != null)
                        OnConnection(this, new EventArgs());
                    return CommErr.GetErrDescr(Err.Ok);
                }
                else if (!String.IsNullOrEmpty(snapshot.Error))
                    return snapshot.Error;
            }

            return CommErr.GetErrDescr(Err.SnapShot_Invalid);
        }

        /// <summary>
        /// Close the connection with the snapshot
        /// </summary>
        /// <returns>Exit Status</returns>
        public string Disconnect()
        {
            snapshot = null;
            OnConnectionClose?.Invoke(this, new EventArgs());
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Extimated Time To Empty Comm Queue (LEGACY)
        /// </summary>
        /// <returns>Milliseconds</returns>
        public int ExtimatedTimeToEmptyCommQueue()
        {
            return Constants.EXTIMATED_TIME_TO_EMPTY_COMM_QUEUE;
        }

        /// <summary>
        /// Query the maximum Send buffer
        /// </summary>
        /// <returns>Buffer available to send data</returns>
        public int GetMaxSendSize(int subtractExtra = 0)
        {
            return Constants.SIZE_1MB;
        }

        /// <summary>
        /// Query the maximum Receive buffer
        /// </summary>
        /// <returns>Buffer available to receive data</returns>
        public int GetMaxReceiveSize(int subtractExtra = 0)
        {
            return Constants.SIZE_1MB;
        }

        /// <summary>
        /// Check if there's an actual Connection
        /// </summary>
        public bool IsConnected()
        {
            return snapshot != null;
        }

        /// <summary>
        /// Check if App is running
        /// </summary>
        public bool IsAppRunning()
        {
            return true;
        }

        public void ExectuteSafeProtoAction(Action action)
        {
            if (action != null)
                action();
        }

        public class ProjectInfoEx
        {
            public ProjectInfo PrjInfo;
            public ProjectUserInfo PrjUserInfo;
        }

        public static ProjectInfoEx GetProjectInfoEx( string snapshotFilename )
        {
            try
            {
                CommMasterSnapshot comm = new CommMasterSnapshot(snapshotFilename);

                string warn;

                comm.Connect(out warn);
                
                return new ProjectInfoEx
                {
                    PrjInfo = comm.Snapshot.Project,
                    PrjUserInfo = comm.Snapshot.ProjectUser
                };
            }
            catch 
            {
                return new ProjectInfoEx
                {
                    PrjInfo     = new ProjectInfo(),
                    PrjUserInfo = new ProjectUserInfo
                    {
                        AppName = "-"
                    }
                };
            }
        }
    }
}
