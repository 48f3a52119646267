/*
 * Wraps an ObservableCollection<T> so that several threads can use it while its change events
 * still reach user-interface bindings. Every member goes through DoRead or DoWrite. These pass the
 * work to the dispatcher service's ExecuteOnUiThread and run it under one recursive
 * ReaderWriterLockSlim, shared for reads and exclusive for writes. Writes mark a cached
 * ImmutableArray snapshot as stale. Enumeration and CopyToArray work on that snapshot, which is
 * rebuilt at most once after any number of writes, so callers iterate without holding the lock.
 * Changes of the inner collection are raised again from this object's CollectionChanged.
 */
using ObvaVex.Components.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace ObvaVex.Components.Collections
{
    /// <summary>
    /// Represents an <see cref="INotifyCollectionChanged"/> concurrency aware collection.
    /// </summary>
    /// <typeparam name="T">Type of wrapped collection</typeparam>
    [Serializable]
    public class ConcurrentObservableCollection<T> : INotifyCollectionChanged, IList<T>,
                                                     IList, IReadOnlyList<T>
    {
        #region IList implementation

        /// <summary>
        /// Adds an item to the <see cref="System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The object to add to the <see cref="System.Collections.IList"></see>.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        /// <exception cref="System.NotSupportedException">The <see cref="System.Collections.IList"></see> is read-only.-or- The <see cref="System.Collections.IList"></see> has a fixed size. </exception>
        int IList.Add(object value)
        {
            // Returns the index the inner list reports for the new item, which is the Count before
            // the add; an object that is not a T is rejected by the inner collection with an
            // exception.
            return DoWrite(() => ((IList)collection).Add(value));
        }

        /// <summary>
        /// Determines whether the <see cref="System.Collections.IList"></see> contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="System.Collections.IList"></see>.</param>
        /// <returns>
        ///   <c>true</c> if the <see cref="System.Object"></see> is found in the <see cref="System.Collections.IList"></see>; otherwise, <c>false</c>.
        /// </returns>
        bool IList.Contains(object value)
        {
            // A value of another type is reported as not contained instead of failing.
            return DoRead(() => ((IList)collection).Contains(value));
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="System.Collections.IList"></see>.</param>
        /// <returns>The index of <paramref name="value"></paramref> if found in the list; otherwise, -1.</returns>
        int IList.IndexOf(object value)
        {
            // Like Contains, an object of another type yields -1.
            return DoRead(() => ((IList)collection).IndexOf(value));
        }

        /// <summary>
        /// Inserts an item to the <see cref="System.Collections.IList"></see> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="value"></paramref> should be inserted.</param>
        /// <param name="value">The object to insert into the <see cref="System.Collections.IList"></see>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="System.Collections.IList"></see>.</exception>
        /// <exception cref="System.NotSupportedException">The <see cref="System.Collections.IList"></see> is read-only.-or- The <see cref="System.Collections.IList"></see> has a fixed size. </exception>
        /// <exception cref="System.NullReferenceException"><paramref name="value"></paramref> is null reference in the <see cref="System.Collections.IList"></see>.</exception>
        void IList.Insert(int index, object value)
        {
            // Same type check as IList.Add; an index equal to Count appends.
            DoWrite(() => ((IList)collection).Insert(index, value));
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="System.Collections.IList"></see> has a fixed size.
        /// </summary>
        bool IList.IsFixedSize
        {
            get { return DoRead(() => ((IList)collection).IsFixedSize); }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="System.Collections.IList"></see> is read-only.
        /// </summary>
        bool IList.IsReadOnly
        {
            // Reports the inner collection's flag, which is false for the list created in the
            // constructor.
            get { return DoRead(() => ((IList)collection).IsReadOnly); }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The object to remove from the <see cref="System.Collections.IList"></see>.</param>
        /// <exception cref="System.NotSupportedException">The <see cref="System.Collections.IList"></see> is read-only.-or- The <see cref="System.Collections.IList"></see> has a fixed size. </exception>
        void IList.Remove(object value)
        {
            // Removes only the first equal item; an absent or wrongly typed value leaves the
            // collection unchanged, but the snapshot is still marked stale.
            DoWrite(() => ((IList)collection).Remove(value));
        }

        /// <summary>
        /// Removes the <see cref="System.Collections.IList"></see> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="System.Collections.IList"></see>. </exception>
        /// <exception cref="System.NotSupportedException">The <see cref="System.Collections.IList"></see> is read-only.-or- The <see cref="System.Collections.IList"></see> has a fixed size. </exception>
        void IList.RemoveAt(int index)
        {
            DoWrite(() => ((IList)collection).RemoveAt(index));
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Object"></see> at the specified index.
        /// </summary>
        /// <value>Object at the given index.</value>
        /// <param name="index">Index to locate.</param>
        /// <returns>The element at the specified index.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="System.Collections.IList"></see>.</exception>
        /// <exception cref="System.NotSupportedException">The property is set and the <see cref="System.Collections.IList"></see> is read-only.</exception>
        object IList.this[int index]
        {
            get { return DoRead(() => ((IList)collection)[index]); }
            // Assigning makes the inner collection raise a Replace change, which CollectionChanged
            // passes on.
            set { DoWrite(() => ((IList)collection)[index] = value); }
        }

        #endregion

        #region ICollection implementation

        /// <summary>
        /// Copies the elements of the <see cref="System.Collections.ICollection"></see> to an <see cref="System.Array"></see>, starting at a particular <see cref="System.Array"></see> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="System.Array"></see> that is the destination of the elements copied from <see cref="System.Collections.ICollection"></see>. The <see cref="System.Array"></see> must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in <paramref name="array"></paramref> at which copying begins.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="array"></paramref> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is less than zero.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="array"></paramref> is multidimensional.-or-The number of elements in the source <see cref="System.Collections.ICollection"></see> is greater than the available space from <paramref name="index"></paramref> to the end of the destination <paramref name="array"></paramref>.-or- The type of the source <see cref="System.Collections.ICollection"></see> cannot be cast automatically to the type of the destination <paramref name="array"></paramref>. </exception>
        void ICollection.CopyTo(Array array, int index)
        {
            // Runs under the shared lock, so the copy cannot interleave with a write.
            DoRead(() => ((ICollection)collection).CopyTo(array, index));
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="System.Collections.ICollection"></see> is synchronized (thread safe).
        /// </summary>
        bool ICollection.IsSynchronized
        {
            // Reports the inner collection's own value, which does not reflect collectionLock.
            get { return DoRead(() => ((ICollection)collection).IsSynchronized); }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="System.Collections.ICollection"></see>.
        /// </summary>
        object ICollection.SyncRoot
        {
            // This is the inner collection's sync root, not collectionLock, so locking on it does
            // not exclude the members of this class.
            get { return DoRead(() => ((ICollection)collection).SyncRoot); }
        }

        #endregion

        /// <summary>
        /// Actual managed collection.
        /// </summary>
        private readonly ObservableCollection<T> collection;

        /// <summary>
        /// Occurs when an item is added, removed, changed, moved, or the entire list is refreshed.
        /// </summary>
        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Determines the index of a specific item in the <see cref="IList{T}"></see>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="IList{T}"></see>.</param>
        /// <returns>The index of <paramref name="item"></paramref> if found in the list; otherwise, -1.</returns>
        public int IndexOf(T item)
        {
            // Each member takes the lock on its own, so IndexOf followed by this[index] are two
            // separate operations, and another thread may write between them.
            return DoRead(() => collection.IndexOf(item));
        }

        /// <summary>
        /// Inserts an item to the <see cref="IList{T}"></see> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"></paramref> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="IList{T}"></see>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="IList{T}"></see>. </exception>
        /// <exception cref="System.NotSupportedException">The <see cref="IList{T}"></see> is read-only. </exception>
        public void Insert(int index, T item)
        {
            // Insert at Count appends; the inner collection raises an Add change carrying the
            // given index.
            DoWrite(() => collection.Insert(index, item));
        }

        /// <summary>
        /// Removes the <see cref="IList{T}"></see> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="IList{T}"></see>. </exception>
        /// <exception cref="System.NotSupportedException">The <see cref="IList{T}"></see> is read-only. </exception>
        public void RemoveAt(int index)
        {
            // An index outside 0 to Count minus 1 throws from inside the write; the lock is still
            // released by DoWrite's finally block.
            DoWrite(() => collection.RemoveAt(index));
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">Index to locate.</param>
        /// <value>The item at index.</value>
        /// <returns>The element at the specified index.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="IList{T}"></see>. </exception>
        /// <exception cref="System.NotSupportedException">The property is set and the <see cref="IList{T}"></see> is read-only. </exception>
        public T this[int index]
        {
            // Reads a single element under the shared lock; to walk the whole list consistently,
            // enumerate instead, which uses one snapshot.
            get { return DoRead(() => collection[index]); }
            set { DoWrite(() => collection[index] = value); }
        }

        /// <summary>
        /// Adds an item to the <see cref="ICollection{T}"></see>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="ICollection{T}"></see>.</param>
        /// <exception cref="System.NotSupportedException">The <see cref="ICollection{T}"></see> is read-only. </exception>
        public void Add(T item)
        {
            // Passed on as an Add change whose sender is the inner collection, not this wrapper.
            DoWrite(() => collection.Add(item));
        }

        /// <summary>
        /// Removes all items from the <see cref="ICollection{T}"></see>.
        /// </summary>
        /// <exception cref="System.NotSupportedException">The <see cref="ICollection{T}"></see> is read-only. </exception>
        public void Clear()
        {
            // The inner collection reports Clear as a single Reset change, not one Remove per
            // item.
            DoWrite(() => collection.Clear());
        }

        /// <summary>
        /// Determines whether the <see cref="ICollection{T}"></see> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="ICollection{T}"></see>.</param>
        /// <returns>
        ///   <c>true</c> if <paramref name="item"></paramref> is found in the <see cref="ICollection{T}"></see>; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(T item)
        {
            // Uses the default equality comparer of T under the shared lock.
            return DoRead(() => collection.Contains(item));
        }

        /// <summary>
        /// Copies to the given <paramref name="array"/> the
        /// current collections's elements.
        /// </summary>
        /// <param name="array">Destaination collection.</param>
        /// <param name="arrayIndex">Starting index.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            DoRead(() =>
                {
                    // When the destination is shorter than Count, nothing is copied and an
                    // ArgumentException is thrown; otherwise the inner CopyTo checks the range and
                    // throws as usual.
                    if (array.Length >= collection.Count)
                    {
                        collection.CopyTo(array, arrayIndex);
                    }
                    else
                    {
                        throw new ArgumentException("ConcurrentObservableCollection attempting to copy into wrong sized array (array.Count < ReadCollection.Count)", nameof(array));
                    }
                }
            );
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection. </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // this is more efficient, we do not have to lock while iterating
            // because we won't change anything in the immutablecontainer
            // But we have to lock while producing the immutable container
            return GetSnapshot().ToBuilder().GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"></see> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Copies the current collection to
        /// a distinct <see cref="Array"/>.
        /// </summary>
        /// <returns>Copied collection into a new array.</returns>
        public T[] CopyToArray()
        {
            // Reuses the cached snapshot when no write has happened since it was built. Example:
            // after Add(1) and Add(2) the result is a new two-element array [1, 2] that later
            // writes do not touch.
            var buffer = GetSnapshot().ToBuilder();
            var output = new T[buffer.Count];
            buffer.CopyTo(output, 0);
            return output;
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="ICollection{T}"></see>.
        /// </summary>
        public int Count
        {
            // Reads take the shared lock and can run alongside each other, but never during a
            // write.
            get { return DoRead(() => collection.Count); }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ICollection{T}"></see> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="ICollection{T}"></see> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get { return DoRead(() => ((ICollection<T>)collection).IsReadOnly); }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConcurrentObservableCollection{T}" /> class.
        /// </summary>
        public ConcurrentObservableCollection()
            : this(new T[0])
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConcurrentObservableCollection{T}" /> class.
        /// </summary>
        /// <param name="items">Contained items.</param>
        public ConcurrentObservableCollection(IEnumerable<T> items)
        {
            // The dispatcher is resolved once from the container here and used for every later
            // read and write.
            dispatcher = IoC.Instance.Resolve<IDispatcherService>();
            // Items are copied into the new inner collection, and the handler is attached only
            // afterwards, so the initial items never produce a CollectionChanged event.
            collection = new ObservableCollection<T>(items);
            collection.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="ICollection{T}"></see>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="ICollection{T}"></see>.</param>
        /// <returns>true if <paramref name="item"></paramref> was successfully removed from the <see cref="ICollection{T}"></see>; otherwise, false. This method also returns false if <paramref name="item"></paramref> is not found in the original <see cref="ICollection{T}"></see>.</returns>
        /// <exception cref="System.NotSupportedException">The <see cref="ICollection{T}"></see> is read-only. </exception>
        public bool Remove(T item)
        {
            return DoWrite(() => collection.Remove(item));
        }

        /// <summary>
        /// SupportsRecursion lets a thread that already holds the lock enter it again; a
        /// CollectionChanged handler that reads this collection does so while the write lock of the
        /// raising write is still held.
        /// </summary>
        [NonSerialized]
        private ReaderWriterLockSlim collectionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        [NonSerialized]
        private IDispatcherService dispatcher;
        /// <summary>
        /// Starts true so the first enumeration builds a snapshot; every write sets it again.
        /// </summary>
        private bool newSnapshotRequired = true;
        /// <summary>
        /// Holds the items as of the last rebuild; it keeps its default value until the first
        /// GetSnapshot call.
        /// </summary>
        [NonSerialized]
        private ImmutableArray<T> snapshot;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            collectionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            dispatcher = IoC.Instance.Resolve<IDispatcherService>();
            collection.CollectionChanged -= OnCollectionChanged;
            collection.CollectionChanged += OnCollectionChanged;
            newSnapshotRequired = true;
        }

        /// <summary>
        /// Atomically executes a given operation.
        /// </summary>
        /// <param name="operation">Operation to execute.</param>
        protected void DoRead(Action operation)
        {
            // Wraps the action as a function that returns null, so one implementation serves both
            // forms.
            DoRead<object>(() => { operation(); return null; });
        }

        /// <summary>
        /// Atomically executes a given operation.
        /// </summary>
        /// <typeparam name="TResult">Returning operation type.</typeparam>
        /// <param name="operation">Operation delegate to execute.</param>
        /// <returns>Operation result</returns>
        protected TResult DoRead<TResult>(Func<TResult> operation)
        {
            // The whole locked operation is the delegate given to ExecuteOnUiThread, and its
            // result is what that call returns; the lock is taken on whichever thread the
            // dispatcher service runs the delegate.
            return dispatcher.ExecuteOnUiThread(() =>
                {
                    try
                    {
                        // Shared mode: many readers may hold it at once, but none while a writer
                        // holds it.
                        collectionLock.EnterReadLock();
                        return operation();
                    }
                    finally
                    {
                        // Released in finally, so an exception from the operation, such as an
                        // index out of range, does not leave the lock held.
                        collectionLock.ExitReadLock();
                    }
                }
            );
        }

        /// <summary>
        /// Atomically executes a given operation.
        /// </summary>
        /// <param name="operation">Operation to execute.</param>
        protected void DoWrite(Action operation)
        {
            // Same wrapping as the void DoRead, so both write forms share one locked path.
            DoWrite<object>(() => { operation(); return null; });
        }

        /// <summary>
        /// Atomically executes a given operation.
        /// </summary>
        /// <typeparam name="TResult">Returning operation type.</typeparam>
        /// <param name="operation">Operation delegate to execute.</param>
        /// <returns>Operation result.</returns>
        protected TResult DoWrite<TResult>(Func<TResult> operation)
        {
            return dispatcher.ExecuteOnUiThread(() =>
                {
                    try
                    {
                        // The upgradeable lock is entered first and then the write lock, and
                        // finally releases them in reverse order; only one thread can hold the
                        // upgradeable lock, so writers queue there before waiting for readers to
                        // leave.
                        collectionLock.EnterUpgradeableReadLock();
                        collectionLock.EnterWriteLock();
                        // Set before the operation runs, so even a failing write, such as RemoveAt
                        // with a bad index, forces the next snapshot to be rebuilt.
                        newSnapshotRequired = true;
                        // Inner change events fire during this call while the write lock is still
                        // held, so CollectionChanged handlers run inside the lock.
                        return operation();
                    }
                    finally
                    {
                        collectionLock.ExitWriteLock();
                        collectionLock.ExitUpgradeableReadLock();
                    }
                }
            );
        }

        /// <summary>
        /// Gets an instantaneous immutable version of the collection at a given state.
        /// </summary>
        /// <returns>Immutable collection snapshot.</returns>
        protected ImmutableArray<T> GetSnapshot()
        {
            // Checked first without the lock, so an up-to-date snapshot is returned without
            // locking; the check is repeated under the read lock before rebuilding.
            if (newSnapshotRequired == true)
            {
                DoRead(() =>
                    {
                        if (newSnapshotRequired == true)
                        {
                            // Example: Add(1) and Add(2) set the flag; the next enumeration copies
                            // [1, 2] and clears it, and later enumerations reuse that array until
                            // a write such as Remove(1) sets the flag again.
                            // ToImmutableArray copies the items, so later writes to the inner
                            // collection do not change this snapshot.
                            snapshot = collection.ToImmutableArray();

                            newSnapshotRequired = false;
                        }
                    }
                );
            }
            return snapshot;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raises the event again with the original sender and arguments, so subscribers see
            // the inner collection as sender; it runs inside DoWrite's delegate under the write
            // lock.
            CollectionChanged?.Invoke(sender, e);
        }
    }
}
