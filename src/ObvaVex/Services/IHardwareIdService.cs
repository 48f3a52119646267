/*
 * Declares text identifiers for the machine, boot disk and CPU.
 */
namespace ObvaVex.Services
{
    public interface IHardwareIdService
    {
        string GetHardwareID();
        string MachineGuID();
        string BootDiskID();
        string CpuID();
        string[] GetSystemInfo();
    }
}
