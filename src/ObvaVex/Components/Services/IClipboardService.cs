namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic implementation of a clipboard service. This interface has in mind the Xamarin plugin interface that no longer requires Application Context for Local Operations on the Clipboard.
    /// </summary>
    public interface IClipboardService
    {
        /// <summary>
        /// Gets the text currently stored on the clipboard.
        /// <para>Can also be a URL (this will remain until the URL class is added to System.*)</para>
        /// </summary>
        string GetText();
        /// <summary>
        /// Sets the text on the clipboard.
        /// </summary>
        void SetText(string text);
        /// <summary>
        /// This will clear the clipboard when called.
        /// </summary>
        void Clear();

        /// <summary>
        /// Verifies if the clipboard currently contains the specified entity.
        /// </summary>
        /// <typeparam name="T">Type of the content.</typeparam>
        bool ContainsData<T>() where T : class;
        /// <summary>
        /// Gets the current entity from clipboard.
        /// </summary>
        /// <typeparam name="T">Type of the content.</typeparam>
        T GetData<T>() where T : class;
        /// <summary>
        /// Sets an entity on the clipboard.
        /// </summary>
        /// <typeparam name="T">Type of the content.</typeparam>
        void SetData<T>(T data) where T : class;
    }
}
