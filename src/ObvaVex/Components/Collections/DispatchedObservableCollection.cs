/*
 * Routes every change and change notification of an ObservableCollection through the dispatcher's
 * ExecuteOnUiThread, so callers on any thread edit it the same way. The dispatcher is resolved
 * from the IoC container when an instance is created, so an IDispatcherService must be registered
 * before the first collection is built. Each override wraps its base call in a closure over its
 * own arguments and hands it to one shared helper.
 */
using ObvaVex.Components.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ObvaVex.Components.Collections
{
    /// <summary>
    /// Observable collection that supports multithreading GUI operations (using automatic <see cref="IDispatcherService"/>).
    /// </summary>
    /// <typeparam name="T">Type of the collection entities.</typeparam>
    public class DispatchedObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Resolved once per instance in the field initializer and shared by every override below.
        /// </summary>
        private readonly IDispatcherService dispatcher = IoC.Instance.Resolve<IDispatcherService>();

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public DispatchedObservableCollection()
        {
        }
        /// <summary>
        /// Creates a new instance of this class with the specified collection.
        /// </summary>
        public DispatchedObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void ClearItems()
        {
            DoDispatchedAction(() => base.ClearItems());
        }
        protected override void InsertItem(int index, T item)
        {
            DoDispatchedAction(() => base.InsertItem(index, item));
        }
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            DoDispatchedAction(() => base.MoveItem(oldIndex, newIndex));
        }
        protected override void RemoveItem(int index)
        {
            DoDispatchedAction(() => base.RemoveItem(index));
        }
        protected override void SetItem(int index, T item)
        {
            DoDispatchedAction(() => base.SetItem(index, item));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Reached from inside the already dispatched base mutations (base.InsertItem raises
            // it), so the event is handed to the dispatcher a second time.
            DoDispatchedAction(() => base.OnCollectionChanged(e));
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            DoDispatchedAction(() => base.OnPropertyChanged(e));
        }

        /// <summary>
        /// Whether the action runs at once or is queued is decided by the resolved
        /// IDispatcherService, not here.
        /// </summary>
        private void DoDispatchedAction(System.Action action)
        {
            dispatcher.ExecuteOnUiThread(action);
        }
    }
}
