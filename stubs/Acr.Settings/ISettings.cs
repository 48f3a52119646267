// Stand-in for Acr.Settings.ISettings: the phone's preferences, keyed by name.
namespace Acr.Settings
{
    public interface ISettings
    {
        /// <summary>
        /// The value stored under the key, or defaultValue when there is none.
        /// </summary>
        T Get<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// Stores the value under the key, replacing any value already there.
        /// </summary>
        void Set<T>(string key, T value);
    }
}
