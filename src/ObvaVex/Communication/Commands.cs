namespace ObvaVex.Communication
{
    /// <summary>
    /// Commands of the Development Protocol V2
    /// </summary>
    public enum Commands : int
    {
        /// <summary>
        /// DEV Clear Application
        /// </summary>
        ClearApp = 1,
        /// <summary>
        /// DEV Load Application
        /// </summary>
        LoadApp = 2,
        /// <summary>
        /// DEV Get Runtime info
        /// </summary>
        GetRTInfo = 3,
        /// <summary>
        /// DEV Start Application
        /// </summary>
        StartApp = 4,
        /// <summary>
        /// DEV Get project information strings
        /// </summary>
        GetProjectInfo = 5,
        /// <summary>
        /// DEV Get Firmware Version
        /// </summary>
        GetFwVer = 6,
        /// <summary>
        /// DEV Get the IDE Compatibility Information (Minor and Major version)
        /// </summary>
        GetCompatibilityInfo = 7,
        /// <summary>
        /// Extra Info (compression type...)
        /// </summary>
        GetExtraInfo = 8,
        /// <summary>
        /// DEV Get runtime and memory usage info
        /// </summary>
        GetDevStatus = 9,
        /// <summary>
        /// DEV Get single task information
        /// </summary>
        GetTaskInfo = 0xA,
        /// <summary>
        /// DEV Get information about all tasks (everything except call stacks and parameters)
        /// </summary>
        GetTasksInfo = 0xB,
        /// <summary>
        /// DEV Send a command to a task (Stop, Run, Debug)
        /// </summary>
        TaskCommand = 0xC,
        /// <summary>
        /// DEV Get current item of a task (program + function, action, method)
        /// </summary>
        GetContextInfo = 0xD,
        /// <summary>
        /// DEV Get the entry point of a POU
        /// </summary>
        GetPouEntryPoint = 0xE,
        /// <summary>
        /// DEV Get a snippet of memory of the runtime machine (up to 4K byte)
        /// </summary>
        GetMemory = 0xF,
        /// <summary>
        /// DEV Get information about the memory (size of retain, size of program memory, size of direct access, size of data)
        /// </summary>
        GetMemoryInfo = 16,
        /// <summary>
        /// DEV Set a pou or location based breakpoint
        /// </summary>
        SetBreakpoint = 17,
        /// <summary>
        /// DEV Remove a pou or location based breakpoint
        /// </summary>
        RemoveBreakpoint = 18,
        /// <summary>
        /// DEV Get breakpoint hit counter
        /// </summary>
        GetBreakpointHitCounter = 19,
        /// <summary>
        /// DEV Set a check in a breakpoint condition
        /// </summary>
        SetBreakpointHitCounter = 20,
        /// <summary>
        /// DEV Change breakpoint status (enabled/disabled)
        /// </summary>
        ChangeEnableBreakpoint = 21,
        CmdSetDataBreakpoint = 22,
        /// <summary>
        /// DEV Get a snippet of memory of the runtime machine (up to 4K byte). Multiple addresses can be queried!
        /// </summary>
        GetMemoryMulti = 25,
        /// <summary>
        /// DEV Set a snippet of memory of the runtime machine (up to 4K byte)!
        /// </summary>
        SetMemory = 26,
        /// <summary>
        /// DEV Set a snippet of memory of the runtime machine (up to 4K byte). Multiple addresses can be written!
        /// </summary>
        SetMemoryMulti = 27,
        /// <summary>
        /// DEV Set a snippet of memory bitwise of the runtime machine (up to 4K byte). Multiple addresses can be written!
        /// </summary>
        SetMemoryBitMulti = 29,
        /// <summary>
        /// DEV Activate the profiling
        /// </summary>
        StartProfiling = 30,
        /// <summary>
        /// DEV Deactivate the profiling
        /// </summary>
        EndProfiling = 31,
        /// <summary>
        /// DEV Gets the profiling data
        /// </summary>
        GetProfiling = 32,
        /// <summary>
        /// DEV Lock/Unlock the defined breakpoint
        /// </summary>
        SetLock = 33,
        /// <summary>
        /// Initiate full download process
        /// </summary>
        FullDownloadBegin = 40,
        /// <summary>
        /// Transfers all data in download packets to the target
        /// </summary>
        FullDownloadTransfer = 41,
        /// <summary>
        /// Finishes the full download process (burns the app to flash)
        /// </summary>
        FullDownloadEnd = 42,
        /// <summary>
        /// Initiate online changes process
        /// </summary>
        OnLineChangesBegin = 43,
        /// <summary>
        /// Transfers all data in the packet to the target
        /// </summary>
        OnLineChangesTransfer = 44,
        /// <summary>
        /// Finishes the online change process
        /// </summary>
        OnLineChangesEnd = 45,
        /// <summary>
        /// Initiate upload process
        /// </summary>
        FullUploadBegin = 46,
        /// <summary>
        /// Retrieve all the data in upload packets from the target
        /// </summary>
        FullUploadTransfer = 47,
        /// <summary>
        /// Finishes the upload process
        /// </summary>
        FullUploadEnd = 48,
        /// <summary>
        /// Get semaphores about int16_tRunning operations (config download, get binary, debug)
        /// </summary>
        GetIDESemaphore = 50,
        /// <summary>
        /// Init a int16_tRunning operation
        /// </summary>
        SetIDEEvent = 51,
        /// <summary>
        /// Reset a currently int16_tRunning operation
        /// </summary>
        ResetIDEEvent = 52,
        /// <summary>
        /// DEV Get Device log
        /// </summary>
        GetDevLog = 60,
        /// <summary>
        /// DEV Get Error log
        /// </summary>
        GetErrLog = 61,
        /// <summary>
        /// DEV Get Datalog
        /// </summary>
        GetDataLog = 62,
        /// <summary>
        /// DEV? Backup/Restore Persistent/Retained Variables
        /// </summary>
        GetOption = 70,
        /// <summary>
        /// SERV Backup/Restore Persistent/Retained Variables
        /// </summary>
        SetOption = 71,
        /// <summary>
        /// DEV Init all memory areas
        /// </summary>
        InitMemoryAreasForPeriodic = 90,
        /// <summary>
        /// DEV Navigate through memory section for configure all memory area. 
        /// </summary>
        SetMemoryAreasForPeriodic = 91,
        /// <summary>
        /// DEV Get int16_tRunning task counter
        /// </summary>
        GetMemoryStatusForPeriodic = 92,
        /// <summary>
        /// DEV Get all the defined area
        /// </summary>
        GetMemoryForPeriodic = 93,
        /// <summary>
        /// DEV Get tasks status
        /// </summary>
        GetTasksStatus = 130,
        /// <summary>
        /// DEV Get tasks monitor
        /// </summary>
        GetTasksMonitor = 131,
        /// <summary>
        /// DEV Init task monitor
        /// </summary>
        InitTasksMonitor = 132,
        /// <summary>
        /// DEV Change de password
        /// </summary>
        ChangePassword = 150,
        GetConnectValidation = 151,
        /// <summary>
        /// Get Application Block Information
        /// </summary>
        GetAppBlockInfo = 180,
        /// <summary>
        /// Shuts down the target system
        /// </summary>
        Shutdown = 250
    }
}
