/*
 * Root of the view models: a bindable entity with validation and lazily resolved services.
 * Change notification (SetProperty, OnPropertyChanged) comes from NotificableEntity.
 */
using ObvaVex.Components.Entities;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents the base class of the view models.
    /// </summary>
    public class BaseViewModel : ServicesEntity
    {
    }
}
