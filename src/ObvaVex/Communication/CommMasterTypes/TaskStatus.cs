/*
 * Byte codes for a task's state. Undefined and Error use the two highest byte values, well above
 * the 0x00–0x08 and 0x10 run states.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Task Status
    /// </summary>
    public enum TaskStatus : byte
    {
        Undefined = 0xfe,
        Error = 0xff,
        OnCreation = 0x00,
        Stopped = 0x01,
        Running = 0x02,
        RunningStep = 0x03,
        RunningStepOver = 0x04,
        RunningStepOut = 0x05,
        Break = 0x06,
        Deleted = 0x07,
        Waiting = 0x08,
        Resumed = 0x10
    }
}
