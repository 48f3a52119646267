/*
 * Holds the settings used to reach one Bluetooth LE device: its id and IDevice handle, speed,
 * retry count, send and receive timeouts in milliseconds, MTU and a service discovery timeout.
 * Each setting has a default taken from the constants. It also collects the service and
 * characteristic UUID strings, in braced GUID form, that the names label as device information,
 * device settings, password and UART read/write. All instance members are plain settable
 * properties with no checks, so any value, including zero or negative timeouts, is kept as given.
 */
using Plugin.BluetoothLE;
using System;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Nothing here connects to or talks with a device; the class only carries values for other
    /// code to read.
    /// </summary>
    public class BLEConfiguration
    {
        #region Constants
        /// <summary>
        /// Default for Speed; each instance can override it afterwards.
        /// </summary>
        internal const int SPEED_BPS = 115200;

        /// <summary> Numero massimo di tentativi di ritrasmissione */
        internal const int SEND_RETRIES = 0;

        /// <summary> Tempi di time out minimo * */
        internal const int MIN_TIMEOUT = 4000;
        /// <summary> Tempo di time out massimo di invio *  */
        internal const int SEND_TIMEOUT = 4000;

        /// <summary> Tempo di time out massimo di ricezione * */
        internal const int RECV_TIMEOUT = 4000;

        #endregion

        /// <summary> GUID del dispositivo bluetooth </summary>
        public Guid DeviceGuid { get; set; }
        /// <summary> Velocità di comunicazione in bit per secondo </summary>
        public int Speed { get; set; } = SPEED_BPS;
        /// <summary> Numero massimo di retry </summary>
        public int Retries { get; set; }
        /// <summary> Send timeout in millisecondi </summary>
        public int SendTimeout { get; set; } = SEND_TIMEOUT;
        /// <summary> Receive timeout in millisecondi </summary>
        public int ReceiveTimeout { get; set; } = RECV_TIMEOUT;
        /// <summary> Dispositivo bluetooth </summary>
        public IDevice Device { get; set; }
        /// <summary> MTU, Maximum Transmission Unit, massimo segmento di messaggio che può transitare in un pacchetto</summary>
        public int Mtu { get; set; } = MTU;
        /// <summary>
        /// Defaults to 3000; neither a unit nor any use of it appears in this class.
        /// </summary>
        public int FirstDiscoverServicesTimeout { get; set; } = 3000;

        /// <summary>
        /// Static and writable, so it is shared by all instances; each new instance copies its
        /// current value into Mtu when created. For example, after setting it to 512, new instances
        /// get 512 while earlier ones keep 300.
        /// </summary>
        public static int MTU = 300;

        #region Services, Characteristics UUIDs

        /// <summary> Servizio per richiedere le praticolari informazioni</summary>
        public const string BLUETOOTH_SERVICE_DEVICEINFORMATION = @"{0000180a-0000-1000-8000-00805f9b34fb}";
        /// <summary> Informazioni sul modello </summary>
        public const string BLUETOOTH_CHARACTERISTIC_MODELNUMBERSTRING = "{00002a24-0000-1000-8000-00805f9b34fb}";
        /// <summary> Informazioni sul numero di serie </summary>
        public const string BLUETOOTH_CHARACTERISTIC_SERIALNUMBERSTRING = "{00002a25-0000-1000-8000-00805f9b34fb}";
        /// <summary> Informazioni sulla revisione del firmware </summary>
        public const string BLUETOOTH_CHARACTERISTIC_FIRMWAREREVISIONSTRING = "{00002a26-0000-1000-8000-00805f9b34fb}";
        /// <summary> Informazioni sulla revisione dell'hardware </summary>
        public const string BLUETOOTH_CHARACTERISTIC_HARDWAREREVISIONSTRING = "{00002a27-0000-1000-8000-00805f9b34fb}";
        /// <summary> Informazioni sul produttore </summary>
        public const string BLUETOOTH_CHARACTERISTIC_MANUFACTURERNAMESTRING = "{00002a29-0000-1000-8000-00805f9b34fb}";
        /// <summary> Servizio di impostazione </summary>
        public const string BLUETOOTH_SERVICE_SETDEVICEINFORMATION = @"{EFAD0001-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Aggiornamento stringa </summary>
        public const string BLUETOOTH_CHARACTERISTIC_SETDEVICENAMESTRING = "{EFAD0004-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Uart key </summary>
        public const string BLUETOOTH_CHARACTERISTIC_SETUARTKEYSTRING = "{EFAD0005-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Feedback uart key </summary>
        public const string BLUETOOTH_CHARACTERISTIC_GETUARTKEYFEEDBACK = "{EFAD0006-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Write Password </summary>
        public const string BLUETOOTH_CHARACTERISTIC_WRITE_PASSWORD = "{EFAD0007-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Write New Password </summary>
        public const string BLUETOOTH_CHARACTERISTIC_WRITE_NEW_PASSWORD = "{EFAD0008-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Read Password OK </summary>
        public const string BLUETOOTH_CHARACTERISTIC_READ_OK_PASSWORD = "{EFAD0009-1BDF-4559-872E-B7947C44EBD8}";
        /// <summary> Read New Password OK </summary>
        public const string BLUETOOTH_CHARACTERISTIC_READ_OK_NEW_PASSWORD = "{EFAD000A-1BDF-4559-872E-B7947C44EBD8}";

        /// <summary> Id per la comunicazione tramite uart </summary>
        public const string BLUETOOTH_SERVICE_ID = @"{6E400001-B5A3-F393-E0A9-E50E24DCCA9E}";
        /// <summary> Id per la scrittura </summary>
        public const string BLUETOOTH_CHARACTERISTIC_WRITE = "{6E400002-B5A3-F393-E0A9-E50E24DCCA9E}";
        /// <summary> Id per la lettura </summary>
        public const string BLUETOOTH_CHARACTERISTIC_READ = "{6E400003-B5A3-F393-E0A9-E50E24DCCA9E}";
        #endregion
    }
}
