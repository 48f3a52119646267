namespace ObvaVex.Targeting
{
    /// <summary>
    /// This structure contains all the tasks parameters
    /// </summary>
    public static class TaskParameter
    {
        /// <summary>
        /// Autostart attribute is always set to TRUE 
        /// The task is not callable manually by the PLC logic
        /// 
        /// PRIORITY - all priorities <n>allowed, where n=0..31
        /// CYCLETIME - the task will cycled according to CYCLETIME
        /// </summary>
        public const string AUTOSTART = "AUTOSTART";

        /// <summary>
        /// The task attribute is BACKGROUND, suspending the task execution
        /// The following parameters can not be specified:  
        /// EVENT, INTERVAL, SENSITIVITY
        /// </summary>
        public const string BACKGROUND = "BACKGROUND";

        /// <summary>
        /// sets the task that the CDS Runtime should start cyclically. 
        /// Even if the cyclic program is not needed. the cycle time 
        /// should only be adjusted to a sufficiently high value (e.g. 100 ms)
        /// 
        /// PRIORITY - all priorities <n>allowed, where n=0..31
        /// CYCLETIME - the task will cycled according to CYCLETIME
        /// </summary>
        public const string CALLBACK = "CALLBACK";

        public const string DELAY = "DELAY";

        /// <summary>
        /// This parameter is used in commissioning
        /// </summary>
        public const string EVENT = "EVENT";

        public const string FREEWHEELING = "FREEWHEELING";

        /// <summary>
        /// This interval parameter specifies the value of the TASK_CYCLE_INTERVAL in PLC_PRG and thus also the value of the system variable _TASKINFO_INTERVAL in the TaskList function block (Task Information).
        /// 
        /// PRIORITY - all priorities <n>allowed, where n=0..31
        /// CYCLETIME - the task will cycled according to CYCLETIME
        /// </summary>
        public const string INTERVAL = "INTERVAL";

        /// <summary>
        /// With the parameter id PRIORITY, the priority level of the task is specified. The range of values is 0 to 31.
        /// PRIORITY (set with <n>, integer) - all priorities <n>allowed, where n=0..31
        /// </summary>
        public const string PRIORITY = "PRIORITY";

        /// <summary>
        /// The parameter SENSITIVITY can only be used for EVENT tasks.The value defines the time between two Falling- or Rising Edges on the Event variable to ignore.
        /// 
        /// SENSITIVITY (set with <n>, integer)
        /// </summary>
        public const string SENSITIVITY = "SENSITIVITY";

        /// <summary>
        /// The task handling is attribute SINGLE, the task is only invoked once after downloading
        /// Use the following parameters only with this task type:
        ///   EVENT, PRIORITY.
        /// The parameters INTERVAL and SENSITIVITY must not be specified for SINGLE tasks.
        /// </summary>
        public const string SINGLE = "SINGLE";

        /// <summary>
        /// With the System parameter id, system tasks are marked. 
        /// 
        /// SYSTEM xxx - any string argument is allowed
        ///
        /// </summary>
        public const string SYSTEM = "SYSTEM";

        /// <summary>
        /// The task can also be monitored by a watchdog:
        /// 
        /// ENABLED/DISABLED (setting the watchdog)
        /// TIME = seconds
        /// SENSITIVITY = n (1 ... 255)
        /// </summary>
        public const string WATCHDOG = "WATCHDOG";
    }
}
