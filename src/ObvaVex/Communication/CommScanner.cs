using ObvaVex.Communication.Resources;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ObvaVex.Communication
{
    /// <summary>
    /// CommScanner is designed to scan for PLCWEB targets
    /// </summary>

    public class CommScanner
    {
        CommMaster master; 

        List<ScanDeviceInfo> devices = new List<ScanDeviceInfo>();
        public CommScanner(CommMaster master)
        {
            this.master = master;
        }
        public List<ScanDeviceInfo> Devices { get { return devices; } }

        public class ScanDeviceInfo
        {
            public int Id;                      // NodeId or IP Host
            public long ResponseTimeMs;
            public bool Active;
            public UInt32 BinaryCrc;            // Crc of the OS, FW, and Library
            public UInt32 BootloaderVer;
            public UInt32 OSVer;
            public UInt32 FirmwareVer;
            public Guid   ProjectId = Guid.Empty; //Firmware Id. Default is Guid.Empty

            public ScanDeviceInfo(int id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// ScanModBus in c# is used to retrieve List of Responding NodeId and Device Information
        /// to be then managed in Javascript.
        /// OutParam "err" is in JSON format following specifications of iec_comm_err class
        /// </summary>

        public string ScanModbus(Func<ScanDeviceInfo, bool> onProgress = null, int startNode = 1, int endNode = 248)
        {
            if (master.IsConnected()) master.Disconnect();
            devices = new List<ScanDeviceInfo>();
            ICommChannel2ndLevel channel2 = master.Channel as ICommChannel2ndLevel;
            if (channel2 == null) return CommErr.GetErrDescr(Err.Master_GenericError);
            CommChannelModbus channel = channel2 as CommChannelModbus;
            if (channel == null) return CommErr.GetErrDescr(Err.Master_GenericError);

            var connErr = channel.Connect();
            if (connErr == Err.Ok)
            {
                for (int i = startNode; i <= endNode; i++)
                {
                    channel.SetTargetNode((byte)i);
                    byte[] extraData;
                    Stopwatch sw = Stopwatch.StartNew();
                    ScanDeviceInfo d = new ScanDeviceInfo(i);

                    if (channel.GetConfiguration(out extraData) == Err.Ok)
                    {
                        d.Active = true;                    
                        d.ResponseTimeMs = sw.ElapsedMilliseconds;
                        devices.Add(d);
                    }
                    if (onProgress != null)
                        if (onProgress(d))
                            break; //Closed by User Input (probably)
                }
                channel.Disconnect();
            }
            return CommErr.GetErrDescr(connErr);
        }

        /// <summary>
        /// ScanTcpIp in c# is used to retrieve List of Responding IPs and Device Information
        /// to be then managed in Javascript. 
        /// OutParam "err" is in JSON format following specifications of iec_comm_err class
        /// </summary>
        public string ScanTcpIp(Func<ScanDeviceInfo, bool> onProgress = null, string startIP = "192.168.1.1", string endIP = "192.168.1.255")
        {
            return "Not Implemented";
        }

        public string FillDevicesInfo(Func<ScanDeviceInfo, bool> onProgress = null, string password = "")
        {
            foreach (var d in devices)
            {
                this.master.SetSerialModbusNode((byte)d.Id);
                if (string.IsNullOrEmpty(this.master.Connect(out string err, password)))
                {
                    this.master.GetRTInfo();
                    d.BootloaderVer = this.master.DeviceVer.Bootloader;
                    d.OSVer = this.master.DeviceVer.OS;
                    d.FirmwareVer = this.master.DeviceVer.Firmware;


                    CommMasterTypes.ProjectInfo prInfo;
                    this.master.GetProjectInfo(out prInfo);
                    d.ProjectId = prInfo.ProjectId;
                    d.BinaryCrc = prInfo.BinaryCrc;

                    bool isClosedByUser = false;
                    if (onProgress != null)
                        isClosedByUser = onProgress(d);
                    this.master.Disconnect();
                    if (isClosedByUser)
                        return CommErr.GetErrDescr(Err.Master_GenericError);
                }
            }
            return CommErr.GetErrDescr(Err.Ok);
        }
    }

}
