/*
 * Contract for sound and vibration feedback: named tones from GetTones, stock positive and
 * negative beeps, and timed vibration.
 */
namespace ObvaVex.Mobile.Services.Contracts
{
    public interface INotificationsUtility
    {
        void PerformBeep(string tone);
        void StopBeep();
        string[] GetTones();

        void PerformPositiveBeep();
        void PerformNegativeBeep();
        void Vibrate(int milliseconds);
    }
}
