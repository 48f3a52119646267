/*
 * Platforms reported by IPlatformService.CurrentPlatformOS; Windows, value zero, is the default.
 */
namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents all possible platform for the application.
    /// </summary>
    public enum PlatformOS
    {
        Windows,
        Linux,
        MacOS,
        Android,
        iOS,
        WinPhone
    }
}
