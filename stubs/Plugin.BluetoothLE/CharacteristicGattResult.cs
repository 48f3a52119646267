// Stand-in of Plugin.BluetoothLE for building and running without a phone.
namespace Plugin.BluetoothLE
{
    /// <summary>
    /// Result of a read, a write or a notification of a characteristic: the bytes concerned.
    /// </summary>
    public class CharacteristicGattResult
    {
        public CharacteristicGattResult(IGattCharacteristic characteristic, byte[] data)
        {
            this.Characteristic = characteristic;
            this.Data = data;
        }

        public IGattCharacteristic Characteristic { get; }
        public byte[] Data { get; }
    }
}
