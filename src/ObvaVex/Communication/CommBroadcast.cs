using ObvaVex.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Communication.CommMasterTypes;
using static ObvaVex.Communication.CommScanner;

namespace ObvaVex.Communication
{
    public class CommBroadcast
    {
        /// <summary>
        /// Reference to the existing CommMaster that will connect and manage the communication with the target when doing the broadcast of the PLU
        /// </summary>
        private CommMaster master;
        /// <summary>
        /// Reference to the scanner used to check and retrieve the Modbus slave information of the devices
        /// </summary>
        private CommScanner scanner;
        /// <summary>
        /// Used for if one or more devices are connected, asking for the connection password first
        /// </summary>
        private string connectionPassword;

        public CommBroadcast(CommMaster master, string connectionPassword = "")
        {
            this.master = master;
            this.connectionPassword = connectionPassword;
            this.scanner = new CommScanner(master);
        }

        public List<ScanDeviceInfo> Devices
        {
            get
            {
                if (scanner != null)
                {
                    return scanner.Devices;
                }
                return new List<ScanDeviceInfo>();
            }
        }

        /// <summary>
        /// Scans the Modbus network for existing devices. Clears the existing list of devices
        /// </summary>
        /// <param name="startNode"></param>
        /// <param name="endNode"></param>
        /// <param name="onProgress"></param>
        /// <returns>Error string</returns>
        public string ScanModbus(Int32 startNode, Int32 endNode, Func<Int32, bool> onProgress = null)
        {
            Int32 progress = 0;
            return scanner.ScanModbus(result => onProgress?.Invoke(progress++) == true, startNode, endNode);
        }
        public string RetrieveDevicesInfo(Func<Int32, bool> onProgress = null)
        {
            Int32 progress = 0;
            return scanner.FillDevicesInfo(result => onProgress?.Invoke(progress++) == true, connectionPassword);
        }
        public ScanDeviceInfo GetBestRespondingDevice()
        {
            if (Devices == null)
            {
                return null;
            }
            return Devices.OrderBy(d => d.ResponseTimeMs).FirstOrDefault();
        }
        public string Download(String binaryFile, Int32 deviceId, OnDownloadProcessDelegate onProgress = null, EncryptionType encryption = EncryptionType.None, string connectionPassword = "", string downloadPassword = "")
        {
            String error = SetRespondingDevice(master, deviceId, true, connectionPassword);
            if (!String.IsNullOrEmpty(error))
            {
                return error;
            }
            error = BroadcastDownload(master, binaryFile, onProgress, encryption, false, downloadPassword);
            if (!String.IsNullOrEmpty(error))
            {
                return error;
            }
            error = SetRespondingDevice(master, deviceId, false, connectionPassword);
            return error;
        }
        private String SetRespondingDevice(CommMaster master, Int32 deviceId, Boolean SetReset, String connectionPassword = "")
        {
            String error;
            // Void if already connected
            if (!master.IsConnected())
            {
                error = master.Connect(out _, connectionPassword, 0);
                if (!String.IsNullOrEmpty(error))
                {
                    return error;
                }
            }
            // Set in "RespondingDevice" mode
            error = master.SetRTOption(RTOptions.ReplyToBroadCast, SetReset);
            return error;
        }
        private String BroadcastDownload(CommMaster master, String binaryFile, OnDownloadProcessDelegate onProgress = null, EncryptionType encryption = EncryptionType.None, Boolean doNotLoadApp = false, String downloadPassword = "")
        {
            // Set slave node to 0 to broadcast commands for all devices
            master.SetSerialModbusNode(0);
            return master.FullDownloadProcedure(new FullDownloadSettings(binaryFile)
            {
                DownloadProcess = onProgress,
                Encryption = encryption,
                DoNotLoadApp = doNotLoadApp,
                Password = downloadPassword,
            });
        }
    }
}
