using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Constants definitions
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Path of the file to activate the serial log
        /// </summary>
        public static string AllowLogSerial
        {
            get { return PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".allowLogSerial"); }
        }

        /// <summary>
        /// Path of the file to accept unknown devices (loader)
        /// </summary>
        public static string AllowUnknownDevices
        {
            get { return PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".allowUnknownDevices"); }
        }

        // User constants

        /// <summary>
        /// Path to the serial log file
        /// </summary>
        private static string pathLogSerial;

        /// <summary>
        /// Path to the serial log file
        /// </summary>
        public static string PathLogSerial
        {
            get { return pathLogSerial ?? (pathLogSerial = PathUtils.Combine(IoC.Instance.Resolve<IPlatformService>().ApplicationDataDirectory, "CommunicationLogs")); }
            set { pathLogSerial = value; }
        }

        /// <summary>
        /// Compiler backward compatibility version
        /// </summary>
        public const ushort CompatibilityMajorVersion = 1;

        /// <summary>
        /// Compiler backward compatibility version
        /// </summary>
        public const ushort CompatibilityMinorVersion = 9;


        /// <summary>
        /// Compiler backward compatibility says if 64 bit mode should be used 
        /// </summary>
        public const bool CompatibilityCpu64Bit = false;

        /// <summary>
        /// Target protocol version
        /// </summary>
        public const int TARGET_PROTOCOL_VERSION = 1;

        /// <summary>
        /// Target protocol command number field size
        /// </summary>
        public const int TX_PROTO_CMD_NUM_SIZE = 2;

        /// <summary>
        /// Target protocol command code field size
        /// </summary>
        public const int TX_PROTO_CMD_CODE_SIZE = 2;

        /// <summary>
        /// Target protocol command len field size
        /// </summary>
        public const int TX_PROTO_CMD_LEN_SIZE = 2;

        /// <summary>
        /// Target protocol frame header size for the first command
        /// </summary>
        public const int TX_PROTO_HEADER_SIZE_FIRST_CMD = TX_PROTO_CMD_NUM_SIZE + TX_PROTO_CMD_CODE_SIZE + TX_PROTO_CMD_LEN_SIZE;

        /// <summary>
        /// Target protocol frame header size for all commands except the first
        /// </summary>
        public const int TX_PROTO_HEADER_SIZE_OTHER_CMD = TX_PROTO_CMD_CODE_SIZE + TX_PROTO_CMD_LEN_SIZE;

        /// <summary>
        /// RX target protocol command number field size
        /// </summary>
        public const int RX_PROTO_CMD_NUM_SIZE = 2;

        /// <summary>
        /// RX target protocol command code field size
        /// </summary>
        public const int RX_PROTO_CMD_CODE_SIZE = 2;

        /// <summary>
        /// RX target protocol command len field size
        /// </summary>
        public const int RX_PROTO_CMD_LEN_SIZE = 2;

        /// <summary>
        /// RX target protocol frame header size for the first command
        /// </summary>
        public const int RX_PROTO_HEADER_SIZE_FIRST_CMD = RX_PROTO_CMD_NUM_SIZE + RX_PROTO_CMD_CODE_SIZE + RX_PROTO_CMD_LEN_SIZE;

        /// <summary>
        /// RX target protocol frame header size for all commands except the first
        /// </summary>
        public const int RX_PROTO_HEADER_SIZE_OTHER_CMD = 2;

        /// <summary>
        /// Tx FullDownload Begin File command file len size
        /// </summary>
        public const int TX_FULL_DOWNLOAD_BEGIN_FILE_LEN_SIZE = 4;

        /// <summary>
        /// Tx FullDownload Begin Block command block len size
        /// </summary>
        public const int TX_FULL_DOWNLOAD_BEGIN_BLOCK_LEN_SIZE = 4;

        /// <summary>
        /// Tx FullDownload Transfer Block command block len size
        /// </summary>
        public const int TX_FULL_DOWNLOAD_TRANSFER_BLOCK_LEN_SIZE = 4;

        // Communication request default timeouts 
        // Client side

        /// <summary>
        /// Use default transmit timeouts
        /// </summary>
        public const int TIMEOUT_REQUEST_DEFAULT = 0;

        /// <summary>
        /// ClearApp timeout in ms
        /// </summary>
        public const int TIMEOUT_REQUEST_CLEARAPP = 4500;

        /// <summary>
        /// Download timeout in ms
        /// </summary>
        public const int TIMEOUT_REQUEST_DOWNLOAD = 2500;

        /// <summary>
        /// Target modbus default target node (downloader address)
        /// </summary>
        public const byte MODBUS_DEFAULT_TARGET_NODE = 0xF8;

        /// <summary>
        /// Denotes a rx or tx command communication buffer size is not important for the context
        /// </summary>
        public const int BUFFER_SIZE_NOT_SPECIFIED = 0;

        /// <summary>
        /// Additional timeout for serial tx and rx time out
        /// </summary>
        public const int TIMEOUT_ADDITIONAL_FOR_SERIAL = 500;

        /// <summary>
        /// Additional timeout for ethernet tx and rx time out
        /// </summary>
        public const int TIMEOUT_ADDITIONAL_FOR_ETHERNET = 2500;

        /// <summary>
        /// Additional timeout to take added delay between frames in hybrid mode through serial ports
        /// </summary>
        public const int TIMEOUT_ADDITIONAL_FOR_HYBRID_SERIAL_FRAMES = 2000;

        /// <summary>
        /// Additional timeout to take added delay to run configuration through hybrid TCP (modbus, e.g. serial adapter)
        /// </summary>
        public const int TIMEOUT_ADDITIONAL_FOR_HYBRID_TCP_MODBUS = 4000;

        /// <summary>
        /// Additional timeout to take added delay to run configuration through hybrid Bluetooth
        /// </summary>
        public const int TIMEOUT_ADDITIONAL_FOR_HYBRID_BLUETOOTH_FRAMES = 4000;

        /// <summary>
        /// Session id validator not initialized
        /// </summary>
        public const ushort SessionIdNotInitialized = 0x0;

        /// <summary>
        /// Password length
        /// </summary>
        public const int PasswordLength = 16;

        /// <summary>
        /// Mapa de nomes
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        public static string GetSignatureName(string sign)
        {
            var dict = new Dictionary<string, string>
            {
                { "C865E2C4947E4B0DBB1E6107C3701227", "MPX1_basic" },
                { "191A3D92FDFC4F9CB1A7C3D8A8495547", "MPX1_medium" },
                { "0CADC634D4F94B59AE9834F9C9BDB9DE", "HEEZ" },
                { "8396489656DE480B92F0C5E0BB74184D", "uChiller" },
                { "A91787D173404FA69D7D51F1BB9AE36E", "uChiller_BLDC" }
            };

            if (dict.ContainsKey(sign))
                return dict[sign];
            return "Unknown";
        }
    }
}
