using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Application running on the device whose system errors are stored</summary>
    public class SystemErrorsProjectData : ApplicationInfo
    {
    }
}
