/*
 * States passed to ILoadingService.ShowProgress; None is the zero default.
 */
namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents the loading service state.
    /// </summary>
    public enum LoadingState
    {
        None,
        Indeterminate,
        Normal,
        Error,
        Paused
    }
}
