/*
 * View model that uses the services (dialog, loading, platform, dispatcher and the rest) that
 * ServicesEntity resolves on first use.
 */
namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a view model with access to the services.
    /// </summary>
    public class BaseServicesViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets if the view of this view model is shown in a child page.
        /// </summary>
        public bool ShowInChildPage { get; set; }

        #endregion
    }
}
