/*
 * Clipboard that holds nothing: writes are discarded, text reads return an empty string, typed
 * reads return null, and ContainsData always reports false.
 */
namespace ObvaVex.Components.Services
{
    public class DefaultClipboardService : IClipboardService
    {
        public string GetText()
        {
            return string.Empty;
        }

        public void SetText(string text)
        {
        }

        public T GetData<T>()
            where T : class
        {
            return default(T);
        }

        public void SetData<T>(T data)
            where T : class
        {
        }

        public bool ContainsData<T>()
            where T : class
        {
            return false;
        }

        public void Clear()
        {
        }
    }
}
