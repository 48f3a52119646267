using Acr.Settings;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Mobile "Settings-like" implementation of the settings service
    /// Uses the system "Settings" (iOS/Android) to store the values
    /// </summary>
    public class MobileSettingsService : BaseRegistryService
    {
        /// <summary>
        /// Key to the settings values
        /// </summary>
        private const string ValuesKey = "SettingsServiceValuesKey";

        /// <summary>
        /// Deserializes the registry data
        /// </summary>
        /// <returns>Deserialized registry data</returns>
        protected override RegistryData Deserialize() => CrossSettings.Current?.Get<RegistryData>(ValuesKey, new RegistryData());

        /// <summary>
        /// Serializes the registry data
        /// </summary>
        /// <param name="data">Data to be serialized</param>
        protected override void Serialize(RegistryData data) => CrossSettings.Current?.Set<RegistryData>(ValuesKey, data);
    }
}
