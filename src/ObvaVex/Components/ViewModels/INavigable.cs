namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a class that can be bound to a view model.
    /// </summary>
    public interface INavigable
    {
        /// <summary>
        /// Gets or sets the name of the view model instance that this view is bounded to.
        /// </summary>
        string BindId { get; set; }
    }
}
