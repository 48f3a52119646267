namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a view model that contains a view (bound to it).
    /// </summary>
    public interface INavigableViewModel : INavigable
    {
        /// <summary>
        /// Gets or sets if this view-model should be dialog.
        /// </summary>
        bool IsModal { get; set; }

        /// <summary>
        /// Appear the view.
        /// </summary>
        void Appear();
        /// <summary>
        /// Disappear the view.
        /// </summary>
        void Disappear();
    }
}
