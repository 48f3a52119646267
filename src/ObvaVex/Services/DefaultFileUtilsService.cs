/*
 * Provides a virtual no-op OS notification for subclasses to override.
 */
namespace ObvaVex.Services
{
    public class DefaultFileUtilsService
    {
        public virtual void NotifyOS(params string[] paths)
        {
        }
    }
}
