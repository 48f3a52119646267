namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Representes a class that aggregates a bound view stored in <see cref="INavigableViewModel"/>.
    /// </summary>
    public interface INavigableView : INavigable
    {
        /// <summary>
        /// Appear the view.
        /// </summary>
        /// <param name="viewModel">View-model bound to the current view.</param>
        void Appear(INavigableViewModel viewModel);
        /// <summary>
        /// Disappear the view.
        /// </summary>
        void Disappear();
    }
}
