/*
 * Base entity that raises PropertyChanging before and PropertyChanged after a backing field
 * changes. It also offers a coarser Modified event for setters that go through
 * SetPropertyModified. A subclass setter passes its field by ref, and CallerMemberName supplies
 * the property name.
 */
namespace ObvaVex.Components.Entities
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Implements a <see cref="INotifyPropertyChanging"/>, <see cref="INotifyPropertyChanged"/>
    /// and <see cref="DisposableEntity"/> entity.
    /// </summary>
    public class NotificableEntity : DisposableEntity, INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Occurs when a call is made to set a property value.
        /// </summary>
        public event EventHandler Modified;

        /// <summary>
        /// Raises the <see cref="Modified"/> event.
        /// </summary>
        protected virtual void OnModified()
        {
            this.Modified?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region INotifyPropertyChanging interafce implementation

        /// <summary>
        /// Cccurs when a property value is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raises the <see cref="PropertyChanging"/> event, invoked when a property value is changing.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanging([CallerMemberName] string propertyName = "")
        {
            // Public and virtual, so outside code can raise the notification and subclasses can
            // intercept it.
            this.PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        #endregion

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event, invoked when a property value has already changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set the property and if the value is changed notify (the change).
        /// </summary>
        protected virtual bool SetProperty<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            // object.Equals treats two nulls as equal and compares value types by value. Setting 5
            // over 5 therefore raises no events and returns false.
            if (object.Equals(oldValue, newValue)) return false;

            // Changing is raised before the assignment, so its handlers still read the old value.
            // Changed handlers read the new one.
            this.OnPropertyChanging(propertyName);
            oldValue = newValue;
            this.OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Set the property and if the value is changed notify (the change).
        /// </summary>
        protected virtual bool SetPropertyModified<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            // Modified follows PropertyChanged and fires only for a real change.
            if (this.SetProperty<T>(ref oldValue, newValue, propertyName))
            {
                this.OnModified();
                return true;
            }

            return false;
        }

        #endregion
    }
}
