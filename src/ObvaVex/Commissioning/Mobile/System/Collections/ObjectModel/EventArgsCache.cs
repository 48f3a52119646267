using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Defines the <see cref="EventArgsCache" />
    /// </summary>
    internal static class EventArgsCache
    {
        /// <summary>
        /// Defines the CountPropertyChanged
        /// </summary>
        internal static readonly PropertyChangedEventArgs CountPropertyChanged = new PropertyChangedEventArgs("Count");

        /// <summary>
        /// Defines the IndexerPropertyChanged
        /// </summary>
        internal static readonly PropertyChangedEventArgs IndexerPropertyChanged = new PropertyChangedEventArgs("Item[]");

        /// <summary>
        /// Defines the ResetCollectionChanged
        /// </summary>
        internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
    }
}
