/*
 * Implements INotificationsUtility with no effect. GetTones returns null and every vibrate and
 * beep method returns at once, so callers must accept a null tone list.
 */
using ObvaVex.Mobile.Services.Contracts;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public class DefaultNotificationsUtility : INotificationsUtility
    {
        public string[] GetTones()
        {
            return null;
        }

        public void Vibrate( int milliseconds )
        {

        }

        public void PerformBeep( string tone )
        {

        }

        public void PerformNegativeBeep()
        {

        }

        public void PerformPositiveBeep()
        {

        }

        public void StopBeep()
        {

        }

    }
}
