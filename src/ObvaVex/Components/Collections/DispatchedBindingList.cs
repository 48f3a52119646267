/*
 * Makes a BindingList<T> run its item changes, sorting hooks and notifications through the
 * dispatcher service's ExecuteOnUiThread. Public members such as Add, Remove, Insert, Clear and
 * the indexer reach the protected overrides here, and each override hands its base implementation
 * to the service as a delegate. The base methods raise ListChanged and AddingNew from inside those
 * delegates, so OnListChanged and OnAddingNew are passed to the service again from within a call
 * that was already dispatched.
 */
using ObvaVex.Components.Services;
using System;
using System.ComponentModel;

namespace ObvaVex.Components.Collections
{
    /// <summary>
    /// Represents a <see cref="BindingList{T}"/> that dispatches
    /// all the operations to the presenttation dispatcher thread.
    /// </summary>
    /// <typeparam name="T">List type.</typeparam>
    public class DispatchedBindingList<T> : BindingList<T>
    {
        private readonly IDispatcherService dispatcherService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DispatchedBindingList{T}"/> class.
        /// </summary>
        public DispatchedBindingList()
        {
            // Resolved once when the list is created; every override below relies on it.
            dispatcherService = IoC.Instance.Resolve<IDispatcherService>();
        }

        private void DoDispatchedAction(Action action)
        {
            // Only passes the delegate on; when it runs is up to the service, and no result comes
            // back.
            dispatcherService.ExecuteOnUiThread(action);
        }

        /// <summary>
        /// Clears the list orderings. <see cref="RemoveSortCore" />.
        /// </summary>
        protected override void RemoveSortCore()
        {
            // The base sort methods of BindingList throw NotSupportedException, so dispatching
            // them does not add sorting.
            DoDispatchedAction(() => base.RemoveSortCore());
        }

        /// <summary>
        /// Commits the item at the specified index to the collection.
        /// </summary>
        /// <param name="itemIndex">Item index to commit. <see cref="EndNew"/>.</param>
        public override void EndNew(int itemIndex)
        {
            // Keeps the base handling of the pending item created by AddNew; CancelNew removes
            // that item through RemoveItem, which is dispatched again.
            DoDispatchedAction(() => base.EndNew(itemIndex));
        }

        /// <summary>
        /// Discards the pending new item from the collection.
        /// </summary>
        /// <param name="itemIndex">Item index to cancel. <see cref="CancelNew"/>.</param>
        public override void CancelNew(int itemIndex)
        {
            DoDispatchedAction(() => base.CancelNew(itemIndex));
        }

        /// <summary>
        /// Sets the item at the specified index to the specified value.
        /// </summary>
        /// <param name="index">Target index.</param>
        /// <param name="item">Target item. <see cref="SetItem"/>.</param>
        protected override void SetItem(int index, T item)
        {
            // Replacing an item raises an ItemChanged ListChanged from inside this call.
            DoDispatchedAction(() => base.SetItem(index, item));
        }

        /// <summary>
        /// Sorts the items if overridden in a derived class; otherwise, throws <see cref="NotSupportedException" />.
        /// </summary>
        /// <param name="prop">Property descriptor for target prop. <see cref="ApplySortCore"/>.</param>
        /// <param name="direction">Sort orientation. <see cref="ApplySortCore"/>.</param>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            DoDispatchedAction(() => base.ApplySortCore(prop, direction));
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">Index to remove. <see cref="RemoveItem"/>.</param>
        protected override void RemoveItem(int index)
        {
            DoDispatchedAction(() => base.RemoveItem(index));
        }

        /// <summary>
        /// Inserts the item at the specified index.
        /// </summary>
        /// <param name="index">Index to insert. <see cref="InsertItem"/>.</param>
        /// <param name="item">Item to insert. <see cref="InsertItem"/>.</param>
        protected override void InsertItem(int index, T item)
        {
            // Covers Add, Insert and AddNew alike, since all of them end in InsertItem.
            DoDispatchedAction(() => base.InsertItem(index, item));
        }

        /// <summary>
        /// Removes all the elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // The base raises one Reset ListChanged for the whole clear.
            DoDispatchedAction(() => base.ClearItems());
        }

        /// <summary>
        /// Raises the <see cref="BindingList{T}.AddingNew"/> event.
        /// </summary>
        /// <param name="e">Adding item. <see cref="OnAddingNew"/>.</param>
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            // Handlers of AddingNew may supply the new object, so AddNew depends on this
            // dispatched call having run before the item is inserted.
            DoDispatchedAction(() => base.OnAddingNew(e));
        }

        /// <summary>
        /// Raises the <see cref="BindingList{T}.ListChanged" /> event.
        /// </summary>
        /// <param name="e">List changed details. <see cref="OnListChanged"/>.</param>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Every ListChanged of this list passes through here, so subscribers are invoked
            // wherever the service runs the delegate.
            DoDispatchedAction(() => base.OnListChanged(e));
        }
    }
}
