using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using Plugin.BluetoothLE;
using ObvaVex.Services;
using ObvaVex.Compression;
using ObvaVex.Utils;
using System.Reactive.Linq;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Implements the features of ICommMaster interface
    /// 
    /// Implements the communication master. 
    /// It manages requests, handle timeout, validate checksums, detects target unplugged.
    /// 
    /// All pieces of information are described within the user manual of the device you need to communicate.
    /// </summary>
    public class CommMaster : DisposableEntity, ICommMaster, IDisposable
    {
        #region Properties and variables
        /// <summary>
        /// Last controller capabilities read by getTargetInfo
        /// </summary>
        private ProjectInfo projectInfo;

        /// <summary>
        /// Last controller capabilities read by getTargetInfo
        /// </summary>
        private TargetAppStatus targetAppStatus;

        /// <summary>
        /// The last setted profiling mode of controller
        /// </summary>
        private ProfilingMode profilingMode;

        /// <summary>
        /// The communication channel to transmit/receive messages
        /// </summary>
        private ICommChannel channel;

        /// <summary>
        /// The Master and Target compatibility information
        /// </summary>
        private CompatibilityInfo compatibilityInfo;

        /// <summary>
        /// The Target commissioning info
        /// </summary>
        private CommissioningCrcInfo commissioningCrcinfo;

        /// <summary>
        /// Containers Info
        /// </summary>
        private ContainerInfo containerInfo;

        /// <summary>
        /// Password to use to access target
        /// </summary>
        private String passwordConnection;

        /// <summary>
        /// Timeout (ms) of encapsulation channel. this time is added to any command timeout
        /// </summary>
        private int timeoutEncapsulationChannel;

        /// <summary>
        /// The maximum serial configuration supported by target (gaveway cases)
        /// </summary>
        SerialCfg maxSpeedSerialCfg = null;

        /// <summary>
        /// The memory info read from target
        /// </summary>
        private MemoryInfo memoryInfo;

        /// <summary>
        /// Whether the memory info was read, so memory areas could be accessed
        /// </summary>
        private bool memoryInfoIsValid;

        /// <summary>
        /// Time when the full download has begun
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Whether the RT info was already read
        /// </summary>
        private bool rtInfoDone;

        /// <summary>
        /// Number of system errors available on target (-1: not read yet)
        /// </summary>
        private int nrOfSystemErrors = -1;

        /// <summary>
        /// Number of semaphores available on target
        /// </summary>
        private ushort NumberOfSemaphores = 10;

        private const int PROTOCOL_ADDRESS_LEN = 4;
        private const int PROTOCOL_SIZE_LEN = 2;
        private const int PROTOCOL_NR_ITEMS_LEN = 2;
        private const int PROTOCOL_BIT_MASK_LEN = 1;
        private const int PROTOCOL_BIT_VALUE_LEN = 1;
        private const byte XOR_MASK = 0x27;
        private const UInt32 COMPRESS_FLAG = 0x80000000;
        #endregion Properties and variables

        #region Events

        /// <summary>
        /// Event happens on connection
        /// </summary>
        public event EventHandler OnConnection;

        /// <summary>
        /// Event happens on connection alive
        /// </summary>
        public event EventHandler OnConnectionAlive;

        /// <summary>
        /// Event happens on connection lost
        /// </summary>
        public event EventHandler OnConnectionLost;

        /// <summary>
        /// Event happens on connection close
        /// </summary>  
        public event EventHandler OnConnectionClose;

        /// <summary>
        /// Event happen when there is an error on transmission
        /// </summary>
        public event EventHandler<Err> OnTransmission;
        #endregion Events

        #region Constructors, Destructor and Initialization

        /// <summary>
        /// API's Major Compatibility version
        /// Change this value only when we add/modify/remove new Commands, breaking compatibility
        /// </summary>
        public UInt16 CompatibilityMajorVersion { get { return 1; } }

        /// <summary>
        /// API's Minor Compatibility version
        /// Change this value only when we add/modify protocol, but is backward and forward compatible
        /// </summary>
        public UInt16 CompatibilityMinorVersion { get { return 9; } }

        /// <summary>
        /// Is Master 64Bit
        /// </summary>
        public bool CompatibilityCpu64Bit { get { return false; } }


        /// <summary>
        /// public property to access the DeviceID
        /// </summary>
        public DevID DeviceID { get; set; }

        /// <summary>
        /// public property to access the DeviceVer
        /// </summary>
        public DevVer DeviceVer { get; set; }

        /// <summary>
        /// public property to access the DeviceInfo
        /// </summary>
        public DevInfo DeviceInfo { get; set; }

        /// <summary>
        /// public property to access the DeviceFlags
        /// </summary>
        public DevFlags DeviceFlags { get; private set; }

        /// <summary>
        /// public property to access the SessionID
        /// </summary>
        public ushort SessionID { get; private set; }

        /// <summary>
        /// accesses to extra data shared by target
        /// </summary>
        public ExtraData TargetExtraData { get { return Proto.TargetExtraData; } }

        /// <summary>
        /// access proto property for internal use
        /// </summary>
        /// <returns></returns>
        private CommProtocol Proto { get; set; }

        /// <summary>
        /// Implements a property of the access of the channel property
        /// </summary>
        public ICommChannel Channel { get { return channel; } }

        /// <summary>
        /// accesses inner the channel. In case of modbus encapsultation returns the TCP channel. 
        /// If not such case returns null
        /// </summary>
        public ICommChannel InnerChannel
        {
            get
            {
                var chn = channel as ICommChannel2ndLevel;
                if (chn != null)
                    return chn.BaseChannel;
                else
                    return null;
            }
        }

        /// <summary>
        /// public property to access the CommType
        /// </summary>
        public CommTypes CommType { get; private set; }

        /// <summary>
        /// public property to access the Encapsulation
        /// </summary>
        public CommEncapsulationTypes Encapsulation { get; private set; }

        /// <summary>
        /// public property to access the MaxFrameBufferSize
        /// </summary>
        public int DevMaxFrameBufferSize
        {
            get
            {
                if (Proto == null)
                    return 0;
                return Proto.DevMaxFrameBufferSize;
            }
            private set
            {
                if (Proto != null)
                    Proto.DevMaxFrameBufferSize = value;
            }
        }

        ControllerFeatures controllerFeatures = ControllerFeatures.ControllerIsGod;
        /// <summary>
        /// public property to access the ControllerFeatures
        /// </summary>
        public ControllerFeatures ControllerFeatures
        {
            get
            {
                return controllerFeatures;
            }
            set
            {
                controllerFeatures = value;
            }
        }

        /// <summary>
        /// Reads the commissioning crc info
        /// </summary>
        public CommissioningCrcInfo CommissioningCrcInfo { get { return commissioningCrcinfo; } }

        /// <summary>
        /// Reads the ordering info
        /// </summary>
        public ContainerInfo ContainerInfo { get { return containerInfo; } }

        /// <summary>
        /// Reads the passord used in connection
        /// </summary>
        public string PasswordConnection { get { return passwordConnection; } }

        /// <summary>
        /// Returns the memory info readed
        /// </summary>
        public MemoryInfo MemoryInfo { get { return memoryInfo; } }

        /// <summary>
        /// Returns if Memory Info was read, so memory areas could be accessed.
        /// </summary>
        public bool MemoryInfoIsValid { get { return memoryInfoIsValid; } }

        /// <summary>
        /// Constructor for the Master class
        /// </summary>
        /// <param name="commType">Configuration: type of communication: 0 - TCP/IP, 1 - Serial</param>
        /// <param name="encapsulation">Configuration: type of encapsulation: 0 - Frames Encapsulation, 1 - Modbus Encapsulation, 2 - No Encapsulation</param>
        /// <param name="channel">Transport channel to use. If null, it is created from the type of communication</param>
        /// <param name="timeoutEncapsulation">Timeout (ms) added to any command timeout</param>
        public CommMaster(CommTypes commType, CommEncapsulationTypes encapsulation, ICommChannel channel,
            int timeoutEncapsulation)
        {
            CommType = commType;
            Encapsulation = encapsulation;
            ICommChannel chn = channel;
            //If transport channel is null, create the required
            if (chn == null)
            {
                switch (commType)
                {
                    case CommTypes.TcpIp:
                        chn = new CommChannelTcp();
                        break;
                    case CommTypes.Serial:
                        chn = new CommChannel485();
                        break;
                    case CommTypes.Bluetooth:
                        chn = new CommChannelBluetoothLE();
                        break;
                    case CommTypes.GatewayModbus:
                        chn = new CommChannelTcp();
                        break;
                    case CommTypes.Snapshot:
                        return;
                    default:
                        return;
                }
            }

            //Set the encapsulation
            switch (encapsulation)
            {
                case CommEncapsulationTypes.Frames:
                    this.channel = new CommChannelFrames(chn);
                    break;
                case CommEncapsulationTypes.Modbus:
                    this.channel = new CommChannelModbus(chn);
                    break;
                case CommEncapsulationTypes.ModbusTcp:
                    this.channel = new CommChannelModbusTcp(chn);
                    break;
                case CommEncapsulationTypes.None:
                    this.channel = chn;
                    break;
                default:
                    this.channel = null;
                    return;
            }

            Proto = new CommProtocol(this.channel);
            Proto.OnTransmission += (sender,e) => OnTransmission?.Invoke(this, e);
            timeoutEncapsulationChannel = timeoutEncapsulation;
        }

       

        #region Dispose

        protected override void OnDispose()
        {
            Disconnect();
            
            if (channel != null)
            {
                channel.Dispose();
            }
            
            base.OnDispose();
        }
        

        #endregion

        #endregion Constructors, Destructor and Initialization

        #region Core
        /// <summary>
        /// Protected Method. Executes a command to target, calling the protocol to do it,
        /// </summary>
        /// <param name="id">ID of the commnad</param>
        /// <param name="data">Bytes to send with the command</param>
        /// <param name="CompactCmd">whether to use compact encapsultation or not</param>
        /// <param name="result">bytes received buffer</param>
        /// <param name="resultSize">bytes to be received</param>
        /// <param name="timeout">command timeout</param>
        /// <returns></returns>
        private string ExecuteCommand(Commands id, byte[] data, bool CompactCmd, byte[] result, ref int resultSize, int timeout)
        {
            Err ret = Err.Ok;

            //Checks if the master is connected and transmits the message
            if (IsConnected())
            {
                ret = Proto.ExecuteCommand(id, data, CompactCmd, result, ref resultSize, timeout);
            }
            else
            {
                ret = Err.Master_NotConnected;
            }

            return CommErr.GetErrDescr(ret);
        }

        /// <summary>
        /// Public Method. Gets the effective timeout value resulting in added the encapsulation timeout to the requested timeout
        /// </summary>
        /// <param name="timeoutRequest">Timeout requested[ms]</param>
        /// <returns>returns the total timeout allowed</returns>
        public int GetTimeout(int timeoutRequest = 0)
        {
            return timeoutRequest + timeoutEncapsulationChannel;
        }

        /// <summary>
        /// Sets the device address
        /// </summary>
        /// <param name="address"></param>
        public void OverrideAddress(int address)
        {
            Proto.OverrideAddress(address);
        }

        /// <summary>
        /// Gets the Token + Compatibility Info
        /// </summary>
        /// <param name="info">[out] CompatibilityInfo with Token, Compatibility versions and Flags</param>
        /// <returns>error message or null if succeed</returns>
        public string GetCompatibilityInfo(out CompatibilityInfo info)
        {
            info = default(CompatibilityInfo);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Received data comparison
            var resultSize = 8;
            var result = new byte[resultSize];
            
            var err = ExecuteCommand(Commands.GetCompatibilityInfo, null, false, result, ref resultSize, GetTimeout());

            if (String.IsNullOrEmpty(err))
            {
                info = new CompatibilityInfo(result);
            }

            return err;
        }


        /// <summary>
        /// Requests to target a connection
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetRTInfo()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //If already got rtinfo
            if (rtInfoDone)
                return CommErr.GetErrDescr(Err.Ok);

            //Prepares the request
            var resultSize = 80;
            var result = new byte[resultSize];

            //Executes the command
            var err = ExecuteCommand(Commands.GetRTInfo, null, true, result, ref resultSize, GetTimeout());

            if (String.IsNullOrEmpty(err))
            {
                //Validates the received data
                var offset = 0;

                SessionID = BitConverter.ToUInt16(result, offset);
                offset += sizeof(ushort);

                var devIdData = new byte[14];
                Buffer.BlockCopy(result, offset, devIdData, 0, 14);
                DeviceID = new DevID(devIdData);
                offset += 14;

                var devVerData = new byte[12];
                Buffer.BlockCopy(result, offset, devVerData, 0, 12);
                DeviceVer = new DevVer(devVerData);
                offset += 12;

                DeviceFlags = (DevFlags)BitConverter.ToUInt32(result, offset);
                offset += sizeof(uint);

                var devInfoData = new byte[48];
                Buffer.BlockCopy(result, offset, devInfoData, 0, 48);
                DeviceInfo = new DevInfo(devInfoData);
                offset += 48;
            }

            if (String.IsNullOrEmpty(err))
            {
                rtInfoDone = true;
            }

            return err;
        }

        public string GetExtraInfo(ExtraInfos extraInfoId, out byte[] info)
        {
            info = new byte[0];

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }
           
            
            int offset = 0;
            //prepares write buffer
            var req = new byte[sizeof(UInt16)];
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)extraInfoId), 0, req, offset, sizeof(UInt16));
            offset += sizeof(UInt16);
            
            //prepares respose info
            var resultSize = 64;
            var result = new byte[resultSize];

            var err = ExecuteCommand(Commands.GetExtraInfo, req, true, result, ref resultSize, GetTimeout());

            if (String.IsNullOrEmpty(err))
            {
                offset = 0;
                ExtraInfoStatus status = (ExtraInfoStatus)BitConverter.ToUInt16(result, offset);
                offset += sizeof(UInt16);

                if (status == ExtraInfoStatus.Ok)
                {
                    info = result.Slice(offset);
                }
                else
                {
                    err = CommErr.GetErrDescr(Err.Master_ExtraInfoNotAvailable, extraInfoId.ToString());
                }
            }

            return err;
        }

        /// <summary>
        /// Requests the device status
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetDevStatus(out DeviceStatus status)
        {
            status = default(DeviceStatus);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var resultSize = 6;
            var result = new byte[resultSize];

            //Sends the request
            var err = Proto.ExecuteCommand(Commands.GetDevStatus, null, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                status = new DeviceStatus(result);
            }

            //Handle non digimat backward compatibility V < 1.3 -> DoWarmStart does not exist, so it's a false positive
            if (compatibilityInfo.MajorCompatibilityVersion == 1 && compatibilityInfo.MinorCompatibilityVersion <= 1)
            {
                status.DevStatus &= ~(DeviceStatus.StatusFlag.DoWarmStart);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Requests the project info
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetProjectInfo(out ProjectInfo projectInfo)
        {
            projectInfo = default(ProjectInfo);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var resultSize = 56;
            var result = new byte[resultSize];

            //Sends the reqquest
            var err = ExecuteCommand(Commands.GetProjectInfo, null, true, result, ref resultSize, GetTimeout());

            if (!String.IsNullOrEmpty(err))
            {
                return err;
            }

            //Validates the received data
            projectInfo = new ProjectInfo(result);

            //Save information
            this.projectInfo = projectInfo;

            //Gets Target Status
            if (projectInfo.ProjectId == Guid.Empty)
            {
                targetAppStatus = TargetAppStatus.NotPresent;
            }
            else
            {
                targetAppStatus = TargetAppStatus.Runnnig;
            }

            return err;
        }

        /// <summary>
        /// Requests the target info
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetFwVer(out FwVer ver)
        {
            ver = default(FwVer);
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var resultSize = 8;
            var result = new byte[resultSize];

            //Sends the request
            var err = ExecuteCommand(Commands.GetFwVer, null, true, result, ref resultSize, GetTimeout());

            if (!String.IsNullOrEmpty(err))
            {
                return err;
            }

            //Validates the received data
            ver = new FwVer(result);

            return err;
        }
        #endregion Core

        #region GetDeviceLog

        /// <summary>
        /// Request the event log from target
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetDeviceLog(ushort bytes, out string log)
        {
            log = "";

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            string err = null;

            var req = new byte[2];
            var size = bytes;
            var result = new byte[size];
            var current = 0;
            var maxsize = GetMaxReceiveSize(6);
            do
            {
                if (size - current < maxsize)
                {
                    maxsize = size - current;
                }

                var data = new byte[maxsize];
                Buffer.BlockCopy(BitConverter.GetBytes(maxsize), 0, req, 0, 2);
                err = ExecuteCommand(Commands.GetDevLog, req, true, data, ref maxsize, GetTimeout());
                if (!String.IsNullOrEmpty(err))
                    return err;

                Buffer.BlockCopy(data, 0, result, current, maxsize);
                current += maxsize;
            } while (current < size);

            //Gets the string from the bytes
            var dec = new ASCIIEncoding();
            log = dec.GetString(result);

            return err;
        }
        #endregion GetDeviceLog

        #region System Errors

        /// <summary>
        /// Requests the system error log
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetSysErrLog(out SysErrLog log)
        {
            log = default(SysErrLog);

            //If is not connected, returns an error
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            string err = null;
            //First Part : gets the number of syserrors available
            if (nrOfSystemErrors == -1)
            {
                var cmdOption1 = new byte[1] { 0x00 };
                var result1Size = sizeof(UInt16);
                var result1 = new byte[result1Size];
                err = ExecuteCommand(Commands.GetErrLog, cmdOption1, true, result1, ref result1Size, GetTimeout());
                if (!String.IsNullOrEmpty(err))
                    return err;

                //Gets the total number of error available
                nrOfSystemErrors = BitConverter.ToUInt16(result1, 0);
            }

            //Not error available, Finishes here
            if (nrOfSystemErrors == 0)
                return CommErr.GetErrDescr(Err.Ok);


            //Second Part : requests all the bytes
            var cmdOption2 = new byte[1] { 0x01 };
            var result2Size = nrOfSystemErrors * 6;
            var result2 = new byte[result2Size];

            err = ExecuteCommand(Commands.GetErrLog, cmdOption2, true, result2, ref result2Size, GetTimeout());
            if (!String.IsNullOrEmpty(err))
                return err;

            log = new SysErrLog(result2);

            return err;
        }

        #endregion System Errors

        #region Data Log

        /// <summary>
        /// Requests the data log
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetDataLog(uint offset, uint size, out byte[] data)
        {
            data = new byte[0];
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the buffer
            var response = new List<byte>();
            var maxsize = GetMaxReceiveSize(6);
            var reg_size = size;
            while (reg_size > 0)
            {
                var req_size = (int)Math.Min(reg_size, (uint)(maxsize - sizeof(UInt32)));
                var result_size = req_size + sizeof(UInt32);

                var req = new byte[sizeof(UInt32) + sizeof(UInt32)];
                var resultEx = new byte[result_size];
                var actualOffset = BitConverter.GetBytes(offset);
                var actualSize = BitConverter.GetBytes(req_size);

                Buffer.BlockCopy(actualOffset, 0, req, 0, sizeof(UInt32));
                Buffer.BlockCopy(actualSize, 0, req, sizeof(UInt32), sizeof(UInt32));

                var err = ExecuteCommand(Commands.GetDataLog, req, true, resultEx, ref result_size, GetTimeout());
                if (!String.IsNullOrEmpty(err))
                    return err;

                var regOffset = BitConverter.ToUInt32(resultEx, 0);

                if (regOffset == 0)
                    return Resources.Resources.LogNotInitialized;

                response.AddRange(resultEx.Skip(sizeof(UInt32)));
                reg_size -= regOffset;
                offset += regOffset;
            }
            data = response.ToArray();
            return null;
        }

        #endregion Data Log

        #region Memory Areas

        private class MemoryAreaInfo
        {
            public uint Address { get; private set; }
            public uint Size { get; private set; }

            public MemoryAreaInfo(uint address, uint size)
            {
                Address = address;
                Size = size;
            }
        }

        /// <summary>
        /// Requests the memory areas content
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetMemoryInfo()
        {
            if (memoryInfoIsValid)
                return null;

            memoryInfo = new MemoryInfo(new byte[0]);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }
            var resultSize = 36;
            var result = new byte[resultSize];

            //Sends the reqquest
            var err = ExecuteCommand(Commands.GetMemoryInfo, null, true, result, ref resultSize, GetTimeout());

            if (!String.IsNullOrEmpty(err))
            {
                return err;
            }

            //Validates the received data
            memoryInfo = new MemoryInfo(result);
            memoryInfoIsValid = true;

            return err;
        }

        /// <summary>
        /// Reads memory
        /// </summary>
        /// <param name="address">Target memory address to get</param>
        /// <param name="size">Memory info size</param>
        /// <param name="memory">Memory received</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetMemory(uint address, uint size, out byte[] memory)
        {
            memory = new byte[0];

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Prepared the result vars
            var err = Err.Ok;

            //Gets the max receive size - header
            const int HeaderSize = 2 + 2 + 2;
            var maxsize = GetMaxReceiveSize(HeaderSize);

            //Prepares buffers
            var req = new byte[sizeof(uint) + sizeof(ushort)];
            memory = new byte[size];

            //Check if got enough space to read everything
            if (size <= maxsize)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(address), 0, req, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)size), 0, req, 4, 2);

                int respSize = (int)size;
                err = Proto.ExecuteCommand(Commands.GetMemory, req, true, memory, ref respSize, GetTimeout());
            }
            else
            {
                //we need more than one message data to send
                uint rcvSize = 0;
                uint reqAdd = address;
                uint reqSize = (uint)maxsize;

                do
                {
                    //prepares the current buffer
                    Buffer.BlockCopy(BitConverter.GetBytes(reqAdd + rcvSize), 0, req, 0, 4);
                    Buffer.BlockCopy(BitConverter.GetBytes((ushort)reqSize), 0, req, 4, 2);
                    int respFrameSize = (int)reqSize;
                    byte[] recvFrame = new byte[reqSize];
                    err = Proto.ExecuteCommand(Commands.GetMemory, req, true, recvFrame, ref respFrameSize, GetTimeout());
                    if (err == Err.Ok)
                    {
                        //adds to the buffer
                        Buffer.BlockCopy(recvFrame, 0, memory, (int)rcvSize, (int)reqSize);

                        //the total size received
                        rcvSize += reqSize;

                        //prepares the request for rest of memory
                        if ((size - rcvSize) < maxsize)
                            reqSize = size - rcvSize;
                    }
                } while (err == Err.Ok && rcvSize < size);
            }

            memory = Decrypt(memory, (uint)memory.Length, SessionID);
            return CommErr.GetErrDescr(err);
        }

        public string GetMemoryMulti(List<MemorySectionInfo> sections, out List<byte[]> memory)
        {
            memory = null;

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Gets the max sizes - header
            const int HeaderSize = 2 + 2 + 2;
            int maxSendSize = GetMaxSendSize(HeaderSize);
            if (maxSendSize <= 0)
                return CommErr.GetErrDescr(Err.Master_NotAvailable);

            const int ReceiveConstSize = 2;
            int maxReceiveSize = GetMaxReceiveSize(HeaderSize);
            if (maxReceiveSize <= 0)
                return CommErr.GetErrDescr(Err.Master_NotAvailable);

            //Prepares the buffers
            var cmds = new List<CommCmd>();
            int reqSize = 2;
            int respSize = ReceiveConstSize;
            int entrySize = PROTOCOL_ADDRESS_LEN + PROTOCOL_SIZE_LEN;
            var reqBuffer = new byte[maxSendSize];
            var respBuffer = new byte[maxReceiveSize];
            int nSections = 0;

            //Calculates what are the commands that we need to send
            //Depending on size to be received
            var orderSection = new List<MemorySectionInfo>();
            int maxSectionSize = maxReceiveSize - respSize;
            foreach (var section in sections)
            {
                if (section.Size > maxSectionSize)
                {
                    for (uint pos = 0; pos < section.Size; pos += (uint)maxSectionSize)
                    {
                        var size = (uint)Math.Min(maxSectionSize, section.Size - pos);

                        //Splits the section
                        orderSection.Add(new MemorySectionInfo(section.Address + pos, size, 0xFF));
                    }
                }
                else
                {
                    orderSection.Add(section);
                }
            }

            foreach (var section in orderSection)
            {
                if (respSize + section.Size > maxReceiveSize ||
                    reqSize + entrySize > maxSendSize)
                {
                    //Adds the command
                    var req2 = new byte[reqSize];
                    Buffer.BlockCopy(BitConverter.GetBytes(nSections), 0, reqBuffer, 0, 2);
                    Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                    var resp2 = new byte[respSize];
                    Buffer.BlockCopy(respBuffer, 0, resp2, 0, respSize);

                    cmds.Add(new CommCmd(Commands.GetMemoryMulti, req2, resp2, resp2.Length, CommCmdPriority.Normal, true, GetTimeout()));

                    //Resets the area
                    respSize = ReceiveConstSize;
                    reqSize = 2;
                    nSections = 0;
                }

                //Adds the Addr and Size
                Buffer.BlockCopy(BitConverter.GetBytes(section.Address), 0, reqBuffer, reqSize, 4);
                reqSize += 4;
                Buffer.BlockCopy(BitConverter.GetBytes(section.Size), 0, reqBuffer, reqSize, 2);
                reqSize += 2;

                //Increment the expected response size
                respSize += (int)section.Size;
                nSections += 1;
            }

            //Processes areas in buffer
            if ((reqSize > 0) && nSections > 0)
            {
                var req2 = new byte[reqSize];
                Buffer.BlockCopy(BitConverter.GetBytes(nSections), 0, reqBuffer, 0, 2);
                Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                var resp2 = new byte[respSize];
                Buffer.BlockCopy(respBuffer, 0, resp2, 0, respSize);

                cmds.Add(new CommCmd(Commands.GetMemoryMulti, req2, resp2, resp2.Length, CommCmdPriority.Normal, true, GetTimeout()));
            }

            //Executes the command
            var commands = cmds.ToArray();
            var err = Proto.ExecuteCommands(commands);
            if (!String.IsNullOrEmpty(err))
                return err;

            // Decompose the answer 
            memory = new List<byte[]>();
            int idxCmd = 0;
            int idxReq = 2;
            int idxRes = 0;
            foreach (var section in sections)
            {
                var mem = new byte[section.Size];
                //Get the data from result
                if (section.Size > maxSectionSize)
                {
                    for (int pos = 0; pos < section.Size;)
                    {
                        var size = Math.Min(maxSectionSize, (int)section.Size - pos);

                        //Splits the section
                        Buffer.BlockCopy(commands[idxCmd].Result, idxRes, mem, pos, size);
                        pos += size;
                        idxReq += 2 + 4;

                        //Checks if need another response
                        if (idxReq < commands[idxCmd].Data.Length)
                        {
                            idxRes += size;
                        }
                        else
                        {
                            idxReq = 2;
                            idxRes = 0;
                            idxCmd++;
                        }
                    }
                }
                else
                {
                    Buffer.BlockCopy(commands[idxCmd].Result, idxRes, mem, 0, mem.Length);
                    idxReq += 2 + 4;

                    //Checks if need another response
                    if (idxReq < commands[idxCmd].Data.Length)
                    {
                        idxRes += mem.Length;
                    }
                    else
                    {
                        idxReq = 2;
                        idxRes = 0;
                        idxCmd++;
                    }
                }
                mem = Decrypt(mem, (uint)mem.Length, SessionID);
                memory.Add(mem);
            }
            return CommErr.GetErrDescr(Err.Ok);
        }

        /// <summary>
        /// Write memory
        /// </summary>
        /// <param name="address">Target memory address to set</param>
        /// <param name="size">Memory info size</param>
        /// <param name="memory">Memory to write</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetMemory(uint address, uint size, byte[] memory)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            memory = Encrypt(memory, size, SessionID);

            //Gets the max send size - header
            const int HeaderSize = 4 + 2;
            var maxsize = GetMaxSendSize(6 + HeaderSize);

            Err err;
            //Check if got enough space to write everything
            if (size <= maxsize)
            {
                var req = new byte[HeaderSize + size];
                var offset = 0;
                Buffer.BlockCopy(BitConverter.GetBytes(address), 0, req, offset, sizeof(UInt32));
                offset += sizeof(UInt32);
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)size), 0, req, offset, sizeof(UInt16));
                offset += sizeof(UInt16);
                Buffer.BlockCopy(memory, 0, req, offset, (int)size);

                int respSize = 0;
                err = Proto.ExecuteCommand(Commands.SetMemory, req, true, null, ref respSize, GetTimeout());
            }
            else
            {
                //we need more than one message data to send
                int sndSize = 0;
                uint reqAdd = address;
                int reqSize = maxsize;
                do
                {
                    //Calculates the current data size
                    reqSize = (long)size - sndSize < maxsize ? (int)size - sndSize : reqSize;

                    //prepares the buffer
                    var req = new byte[HeaderSize + reqSize];
                    int offset = 0;
                    Buffer.BlockCopy(BitConverter.GetBytes((uint)(reqAdd + sndSize)), 0, req, offset, sizeof(UInt32));
                    offset += sizeof(UInt32);
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)reqSize), 0, req, offset, sizeof(UInt16));
                    offset += sizeof(UInt16);

                    //Prepares the req
                    Buffer.BlockCopy(memory, sndSize, req, offset, reqSize);
                    offset += sizeof(UInt16);

                    //Executes the command
                    int respFrameSize = 0;
                    err = Proto.ExecuteCommand(Commands.SetMemory, req, true, null, ref respFrameSize, GetTimeout());
                    sndSize += reqSize;

                    //Checks if need retransmit
                } while (err == Err.Ok && sndSize < size);
            }

            return CommErr.GetErrDescr(err);
        }


        /// <summary>
        /// Write memory
        /// </summary>
        /// <param name="section">Target memory to set</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetMemoryMulti(List<MemorySectionInfo> sections)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            if (sections.Count == 0)
            {
                return CommErr.GetErrDescr(Err.Ok);
            }

            var cmds = new List<CommCmd>();


            //Gets the max send size - header
            const int HeaderSize = 2 + 2 + 2;
            int maxSendSize = GetMaxSendSize(HeaderSize);

            //Each entry: 4[Addr], 2[Size] + data
            int entrySize = PROTOCOL_ADDRESS_LEN + PROTOCOL_SIZE_LEN;
            int reqSize = 2;
            int nSections;
            var reqBuffer = new byte[maxSendSize];

            //Calculates what are the commands that we need to send
            //Depending on max Write Size 
            int nOfSections = 0;
            foreach (var section in sections)
            {
                nSections = (int)section.Size;
                if (reqSize + entrySize + nSections > maxSendSize)
                {
                    //Adds the command
                    var req2 = new byte[reqSize];
                    Buffer.BlockCopy(BitConverter.GetBytes(nOfSections), 0, reqBuffer, 0, 2);
                    Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                    cmds.Add(new CommCmd(Commands.SetMemoryMulti, req2, null, 0, CommCmdPriority.Normal, true, GetTimeout()));

                    //Resets the area
                    reqSize = 2;
                    nOfSections = 0;
                }

                Buffer.BlockCopy(BitConverter.GetBytes(section.Address), 0, reqBuffer, reqSize, 4);
                reqSize += 4;
                Buffer.BlockCopy(BitConverter.GetBytes(section.Size), 0, reqBuffer, reqSize, 2);
                reqSize += 2;
                Buffer.BlockCopy(Encrypt(section.Data, section.Size, SessionID), 0, reqBuffer, reqSize, nSections);
                reqSize += nSections;
                nOfSections++;
            }

            //Processes areas in buffer
            if ((reqSize > 0) && (nOfSections > 0))
            {
                var req2 = new byte[reqSize];
                Buffer.BlockCopy(BitConverter.GetBytes(nOfSections), 0, reqBuffer, 0, 2);
                Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                cmds.Add(new CommCmd(Commands.SetMemoryMulti, req2, null, 0, CommCmdPriority.Normal, true, GetTimeout()));
            }

            //Executes the command
            return Proto.ExecuteCommands(cmds.ToArray());
        }

        /// <summary>
        /// Write Bit memory
        /// </summary>
        /// <param name="section">Target memory to set</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetMemoryBitMulti(List<MemorySectionInfo> sections)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            if (sections.Count == 0)
            {
                return CommErr.GetErrDescr(Err.Ok);
            }

            var cmds = new List<CommCmd>();

            //Gets the max sizes - header
            const int HeaderSize = 2 + 2 + 2;
            int maxSendSize = GetMaxSendSize(HeaderSize);

            //Each entry: 4[Addr], 1[Mask], 1[byte]
            int reqSize = 2;
            int entrySize = PROTOCOL_ADDRESS_LEN + PROTOCOL_BIT_MASK_LEN + PROTOCOL_BIT_VALUE_LEN;
            var reqBuffer = new byte[maxSendSize];

            //Calculates what are the commands that we need to send
            //Depending on the send buffer sway

            
            int nOfSections = 0;

            foreach (var section in sections)
            {
                if (reqSize + entrySize > maxSendSize)
                {
                    //Adds the command
                    var req2 = new byte[reqSize];
                    Buffer.BlockCopy(BitConverter.GetBytes(nOfSections), 0, reqBuffer, 0, 2);
                    Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                    cmds.Add(new CommCmd(Commands.SetMemoryBitMulti, req2, null, 0, CommCmdPriority.Normal, true, GetTimeout()));

                    //Resets the area
                    reqSize = 2;
                    nOfSections = 0;
                }

                //Prepares entry
                Buffer.BlockCopy(BitConverter.GetBytes((short)(SByte)section.Mask), 0, reqBuffer, reqSize + 4, 1);
                Buffer.BlockCopy(BitConverter.GetBytes(section.Address), 0, reqBuffer, reqSize, 4);
                reqSize += 4;
                reqSize++;
                Buffer.BlockCopy(BitConverter.GetBytes((short)(SByte)Encrypt(section.Data, section.Size, SessionID)[0]), 0, reqBuffer, reqSize, 1);
                reqSize++;
                nOfSections++;
            }

            //Processes areas in buffer
            if ((reqSize > 0) && (nOfSections > 0))
            {
                var req2 = new byte[reqSize];
                Buffer.BlockCopy(BitConverter.GetBytes(nOfSections), 0, reqBuffer, 0, 2);
                Buffer.BlockCopy(reqBuffer, 0, req2, 0, reqSize);

                cmds.Add(new CommCmd(Commands.SetMemoryBitMulti, req2, null, 0, CommCmdPriority.Normal, true, GetTimeout()));
            }

            //Executes the command
            return Proto.ExecuteCommands(cmds.ToArray());
        }


        /// <summary>
        /// Sets the IDE Memory Lock
        /// </summary>
        /// <param name="address"></param>
        /// <param name="mask"></param>
        /// <param name="doLock"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public string SetLock(uint address, uint mask, bool doLock, out bool success)
        {
            success = false;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (7 > GetMaxSendSize(0))
            {
                return CommErr.GetErrDescr(Err.Master_SetRTOptionExceedDeviceMessageBuffer);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            var resp = new byte[1];
            int respSize = 1;
            byte blk = doLock ? (byte)1 : (byte)0;
            var req = BitConverter.GetBytes(address)
                .Concat(BitConverter.GetBytes(mask))
                .Concat(new byte[] { blk }).ToArray();

            Err err = Proto.ExecuteCommand(Commands.SetLock, req, true, resp, ref respSize, GetTimeout());
            if (resp[0] == 1)
                success = true;

            return CommErr.GetErrDescr(err);
        }
        #endregion Memory Areas

        #region Periodic Memory Areas

        /// <summary>
        /// Inits the periodic memory
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string InitMemoryAreasForPeriodic(UInt16 sectionsCount, uint maxGetSize)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Check if the information could be sent
            if (sectionsCount == 0)
            {
                return CommErr.GetErrDescr(Err.Ok);
            }

            if (maxGetSize > GetMaxReceiveSize(6))
            {
                return CommErr.GetErrDescr(Err.Master_MemAreasExceedCapability);
            }

            //Arrange the command param
            var req = new byte[sizeof(UInt16) + sizeof(UInt32)];
            var resultSize = sizeof(uint);
            var result = new byte[resultSize];
            int offset = 0;

            Buffer.BlockCopy(BitConverter.GetBytes(sectionsCount), 0, req, offset, sizeof(UInt16));
            offset += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(maxGetSize), 0, req, offset, sizeof(UInt32));
            offset += sizeof(UInt32);

            var err = Proto.ExecuteCommand(Commands.InitMemoryAreasForPeriodic, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                if (BitConverter.ToUInt32(result, 0) == 0u)
                    return CommErr.GetErrDescr(Err.Ok);

                return CommErr.GetErrDescr(Err.Master_UnableInitMemAreas);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Sets in the periodic memory the sections to read
        /// </summary>
        /// <param name="sectionIndex">the section index to define</param>
        /// <param name="sections">the sections to read</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetMemoryAreasForPeriodic(UInt16 sectionIndex, List<MemorySectionInfo> sections)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Arrange the command param
            var maxSendSize = GetMaxSendSize(6); //Gets the max send size - header 2+2+2

            var req = new byte[4 + sections.Count * 8];
            var resultSize = sizeof(UInt32);
            var result = new byte[resultSize];

            int offSet = 0;
            Buffer.BlockCopy(BitConverter.GetBytes(sectionIndex), 0, req, offSet, sizeof(UInt16));
            offSet += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(sections.Count), 0, req, offSet, sizeof(UInt16));
            offSet += sizeof(UInt16);

            foreach (var item in sections)
            {
                if (offSet + sizeof(UInt32) + sizeof(UInt32) > maxSendSize)
                {
                    return CommErr.GetErrDescr(Err.Master_UnableSetMemoryAreas);
                }

                Buffer.BlockCopy(BitConverter.GetBytes(item.Address), 0, req, offSet, sizeof(uint));
                offSet += sizeof(uint);
                Buffer.BlockCopy(BitConverter.GetBytes(item.Size), 0, req, offSet, sizeof(uint));
                offSet += sizeof(uint);
            }

            var err = Proto.ExecuteCommand(Commands.SetMemoryAreasForPeriodic, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                if (BitConverter.ToUInt32(result, 0) == 0u)
                    return CommErr.GetErrDescr(Err.Ok);

                return CommErr.GetErrDescr(Err.Master_UnableSetMemoryAreasMismatch);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Get the task info
        /// </summary>
        /// <param name="taskCounter"></param>
        public string GetMemoryStatusForPeriodic(out UInt16 taskCounter)
        {
            taskCounter = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Arrange the command param
            byte[] req = null;
            var resultSize = sizeof(UInt32);
            var result = new byte[resultSize];

            var err = Proto.ExecuteCommand(Commands.GetMemoryStatusForPeriodic, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                taskCounter = BitConverter.ToUInt16(result, 0);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Gets memory values
        /// </summary>
        /// <param name="sectionIndex"></param>
        /// <param name="memoryToReadSize"></param>
        /// <param name="memory"></param>
        public string GetMemoryForPeriodic(UInt16 sectionIndex, uint memoryToReadSize, out byte[] memory)
        {
            memory = null;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Arrange the command param
            var req = new byte[sizeof(UInt16)];
            var resultSize = (int)memoryToReadSize;
            var result = new byte[resultSize];

            Buffer.BlockCopy(BitConverter.GetBytes(sectionIndex), 0, req, 0, sizeof(UInt16));

            var err = Proto.ExecuteCommand(Commands.GetMemoryForPeriodic, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                memory = new byte[memoryToReadSize];
                Buffer.BlockCopy(result, 0, memory, 0, (int)memoryToReadSize);
            }

            return CommErr.GetErrDescr(err);
        }
        #endregion Periodic Memory Areas

        #region Help Functions
        private byte[] Encrypt(byte[] buffer, uint size, int seed)
        {
            bool compatibilityV1_3 = DeviceIsCompatibleWith(1, 3);
            if (compatibilityV1_3 == true)
            {
                if (compatibilityInfo.MinorCompatibilityVersion == 3)
                    seed = XOR_MASK;

                var res = new byte[buffer.Length];
                for (int i = 0; i < size; i++)
                {
                    res[i] = (byte)(buffer[i] ^ seed);
                }
                return res;
            }
            else
                return buffer;
        }

        private byte[] Decrypt(byte[] buffer, uint size, int seed)
        {
            return Encrypt(buffer, size, seed);
        }

        #endregion Help Functions

        #region Task Info

        /// <summary>
        /// Gets the task info
        /// </summary>
        /// <param name="nTask"></param>
        /// <param name="taskInfo"></param>
        public string GetTaskInfo(int nTask, out TaskInfo taskInfo)
        {
            taskInfo = default(TaskInfo);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Arrange the command param
            var req = new byte[sizeof(UInt16)];
            var resultSize = 11;
            var result = new byte[resultSize];

            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTask), 0, req, 0, sizeof(UInt16));

            var err = Proto.ExecuteCommand(Commands.GetTaskInfo, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                taskInfo = new TaskInfo(nTask, result);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Gets the task info
        /// </summary>
        /// <param name="nTask"></param>
        /// <param name="taskInfo"></param>
        public string GetTasksInfo(int nTasks, out TaskInfoEx[] tasksInfo)
        {
            tasksInfo = new TaskInfoEx[0];

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Prepares the callout
            int bufferId = 0;
            string err = null;
            ushort maxTasksInfo = (ushort)((GetMaxReceiveSize(6) - 2) / TaskInfoEx.TaskInfoSize);
            ushort nTasksRequested = 0;
            var tfs = new List<TaskInfoEx>();
            do
            {
                //Checks if there is enough space
                if (nTasksRequested + maxTasksInfo > nTasks) { maxTasksInfo = (ushort)(nTasks - nTasksRequested); }

                //SendData
                var req = new byte[4];

                Buffer.BlockCopy(BitConverter.GetBytes(maxTasksInfo), 0, req, 0, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(nTasksRequested), 0, req, 2, 2);

                var resultSize = 2 + maxTasksInfo * TaskInfoEx.TaskInfoSize;
                var result = new byte[resultSize];

                err = ExecuteCommand(Commands.GetTasksInfo, req, true, result, ref resultSize, GetTimeout());

                if (!String.IsNullOrEmpty(err))
                {
                    return err;
                }

                //Validates the received data
                Int16 nTasksRespond = BitConverter.ToInt16(result, 0);
                
                if (nTasksRespond != nTasks)
                {
                    //In Earlier protocol revisions (1.28) may lead to unnecessary refresh each time task count mismatch is detected
                    return GetTasksInfo(nTasksRespond, out tasksInfo); //First restart the info for the new nTask size
                }
                else
                {
                    //Parses the tasks
                    var bufferIndex = 2;
                    var buffer = new byte[TaskInfoEx.TaskInfoSize];
                    var n = 0;
                    for (bufferIndex = 2; bufferIndex < resultSize; bufferIndex += TaskInfoEx.TaskInfoSize)
                    {
                        Buffer.BlockCopy(result, bufferIndex, buffer, 0, TaskInfoEx.TaskInfoSize);
                        tfs.Add(new TaskInfoEx(bufferId++, buffer));
                        n++;
                    }
                }

                //Sends the rest
                nTasksRequested += maxTasksInfo;
            } while (nTasksRequested < nTasks);
            tasksInfo = tfs.ToArray();

            return err;
        }

        /// <summary>
        /// Gets the tasks status
        /// </summary>
        /// <param name="nTask"></param>
        /// <param name="taskInfo"></param>
        public string GetTasksStatus(int nTasks, out TaskInfo[] tasksInfo)
        {
            string err = null;
            var req = new byte[0];
            var result = new byte[0];
            tasksInfo = new TaskInfo[0];
            try
            {
                if (!IsConnected())
                {
                    return (CommErr.GetErrDescr(Err.Master_NotConnected));
                }

                if (!memoryInfoIsValid)
                {
                    return (CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid));
                }

                //The size of the each response
                int singleTaskStatusResponseSize = 11;
                int groupTaskStatusResponseHeadSize = 2;

                //The max size of the Tasks to handle. If maxSize is less than the needed it will be handled in diff messages
                int fullTaskStatusReponseSize = singleTaskStatusResponseSize * nTasks;

                int maxResponseToHandle = groupTaskStatusResponseHeadSize + fullTaskStatusReponseSize;
                int maxStatusInfo = 4; //the max data the master sent to the slave (offset + cnt) 2+2
                int maxSendSize = GetMaxReceiveSize(6);//The max data
                int maxTasksInfo = nTasks; //Max tasks that will be handled in the current subset

                //If the current max response is greater than the max size then calculate the maximum size of tasks that fit into the buffer
                if (maxResponseToHandle + maxStatusInfo > maxSendSize)
                {
                    maxTasksInfo = (maxSendSize - maxStatusInfo - groupTaskStatusResponseHeadSize) / singleTaskStatusResponseSize;
                }
                int currentMaxTasksResponse;

                //Track the task offset we need to handle
                int currentTaskOffset = 0;

                //Track the task count in each subset
                int currentTaskCount;

                //Buffer to storage everything
                var buff = new byte[maxResponseToHandle];

                var bufferPosition = 0;

                //Track the number of handled bytes
                var copiedBytes = 0;


                //Prepare the request and executes the command (the response could be in different messages)
                while (currentTaskOffset < nTasks)
                {
                    //The last subset asks only for the tasks that are left
                    currentTaskCount = Math.Min(maxTasksInfo, nTasks - currentTaskOffset);
                    currentMaxTasksResponse = groupTaskStatusResponseHeadSize + (currentTaskCount * singleTaskStatusResponseSize);

                    //Prepare the request
                    req = new byte[4];

                    //Copy the task count
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)currentTaskCount), 0, req, 0, 2);
                    
                    //Copy the desired task offset
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)currentTaskOffset), 0, req, 2, 2);


                    //prepare the reception buffer
                    result = new byte[GetMaxReceiveSize(6)];

                    //Execute the command
                    err = ExecuteCommand(Commands.GetTasksStatus, req, true, result, ref currentMaxTasksResponse, GetTimeout());
                    if (!String.IsNullOrEmpty(err))
                    {
                        return err;
                    }

                    //Concat the result of the group tasks in a general result
                    Buffer.BlockCopy(result, 0, buff, bufferPosition, groupTaskStatusResponseHeadSize);
                    Buffer.BlockCopy(result, groupTaskStatusResponseHeadSize, buff, groupTaskStatusResponseHeadSize + copiedBytes, currentMaxTasksResponse - groupTaskStatusResponseHeadSize);

                    //Increment number of copied bytes
                    copiedBytes += currentMaxTasksResponse - groupTaskStatusResponseHeadSize;

                    //Increment offset
                    currentTaskOffset += currentTaskCount;
                }

                int taskCount = BitConverter.ToInt16(buff, 0);
                if (taskCount != nTasks)
                {
                    err = CommErr.GetErrDescr(CommErr.SetErr(Err.Master_UnmatchedTaskCount, taskCount, nTasks));
                    return err;
                }

                //The request were made, chande the bufferPosition for parse the data
                bufferPosition = groupTaskStatusResponseHeadSize;

                //Initialize the buffer and iterate
                tasksInfo = new TaskInfo[nTasks];
                var bufferCopy = new byte[singleTaskStatusResponseSize];
                for (int i = 0; i < nTasks; i++)
                {
                    Buffer.BlockCopy(buff, bufferPosition, bufferCopy, 0, singleTaskStatusResponseSize);
                    tasksInfo[i] = new TaskInfo(i, bufferCopy);
                    bufferPosition += singleTaskStatusResponseSize;
                }
            }
            catch (Exception e)
            {
                var errMensg = String.Format("GetTasksStatus has crashed\nRequest Message : {0}\nResponse Message : {1}", BitConverter.ToString(req), BitConverter.ToString(result));
                IoC.Instance.Resolve<ILoggerService>().Error(errMensg, e);
                throw;
            }

            return err;
        }


        /// <summary>
        /// Gets the task info
        /// </summary>
        /// <param name="nTask"></param>
        /// <param name="taskInfo"></param>
        public string GetTaskMonitor(int nTasks, out TaskMonitorInfo[] monitorsInfo)
        {
            monitorsInfo = new TaskMonitorInfo[0];

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Arrange the command param
            var req = new byte[sizeof(UInt16)];
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTasks), 0, req, 0, sizeof(UInt16));
            var resultSize = sizeof(UInt16) + (nTasks * 28);
            var result = new byte[resultSize];

            //Sends the request
            var err = ExecuteCommand(Commands.GetTasksMonitor, req, true, result, ref resultSize, GetTimeout());

            if (!String.IsNullOrEmpty(err))
            {
                return err;
            }

            int nTasksRespond = BitConverter.ToInt16(result, 0);
            if (nTasksRespond != nTasks)
            {
                nTasks = nTasksRespond;
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTasks), 0, req, 0, sizeof(UInt16));
                resultSize = sizeof(UInt16) + (nTasks * 28);
                result = new byte[resultSize];

                //Sends the request
                err = ExecuteCommand(Commands.GetTasksMonitor, req, true, result, ref resultSize, GetTimeout());

                if (!String.IsNullOrEmpty(err))
                {
                    return err;
                }

                //Got info again, but maybe new tasks was added
                nTasksRespond = BitConverter.ToInt16(result, 0);
                if (nTasksRespond != nTasks)
                {
                    return CommErr.GetErrDescr(CommErr.SetErr(Err.Master_UnmatchedTaskCount, nTasksRespond, nTasks));
                }
            }

            //Validates the received data
            int bufferIndex = sizeof(UInt16);
            int minTasks = Math.Min(nTasks, nTasks);
            monitorsInfo = new TaskMonitorInfo[minTasks];
            for (int idx = 0; idx < minTasks; idx++)
            {
                var bufferCopy = new byte[28];
                Buffer.BlockCopy(result, bufferIndex, bufferCopy, 0, 28);
                monitorsInfo[idx] = new TaskMonitorInfo(bufferCopy);
                bufferIndex += 28;
            }

            return err;
        }

        /// <summary>
        /// Init the task monitor. The command will reset the counter of task monitor.
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string InitTaskMonitor()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            int respSize = 0;
            return CommErr.GetErrDescr(Proto.ExecuteCommand(Commands.InitTasksMonitor, null, true, null, ref respSize, GetTimeout()));
        }

        /// <summary>
        /// Sends the task command.
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string TaskCommand(int nTask, int cmd)
        {
            return TaskCommand(nTask, cmd, new CommandBreakPoint());
        }

        public string TaskCommand(int nTask, int cmd, CommandBreakPoint breakPoint)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var buffer = new byte[10];
            int respSize = 0;

            var result = new Err();

            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTask), 0, buffer, 0, sizeof(UInt16));
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)cmd), 0, buffer, 2, sizeof(UInt16));

            if (breakPoint.Enabled)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(breakPoint.PouId), 0, buffer, 4, sizeof(UInt16));
                Buffer.BlockCopy(BitConverter.GetBytes(breakPoint.Offset), 0, buffer, 6, sizeof(UInt32));
            }

            result = Proto.ExecuteCommand(Commands.TaskCommand, buffer, true, null, ref respSize, GetTimeout());

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(result);
        }

        /// <summary>
        /// Gets the contexts info
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetContext(int taskId, out int taskStatus, out TaskContext[] taskContexts)
        {
            taskContexts = new TaskContext[0];
            taskStatus = 0;

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            //Prepares the parameters
            int currentID = 0;

            const int respHeaderSize = 3;
            var maxRespCount = (int)Math.Floor((GetMaxReceiveSize() - (double)respHeaderSize) / 24d);

            int total = 15;
            int received = 0;
            int toRead = total;

            var containers = new List<TaskContext>();

            do
            {
                //Prepares an read just the number of containers as possible
                int nItems;
                if (maxRespCount < toRead)
                    nItems = maxRespCount;
                else
                    nItems = toRead;

                var wb = new WriteBuffer();
                wb.Write((UInt16)taskId, (UInt16)nItems, (UInt16)currentID);
                var req = wb.GetBuffer();

                var respSize = respHeaderSize + (nItems * 24);
                var resp = new byte[respSize];


                var err = ExecuteCommand(Commands.GetContextInfo, req, true, resp, ref respSize, GetTimeout());
                if (!String.IsNullOrEmpty(err))
                    return err;

                var rb = new ReadBuffer(resp);
                taskStatus = rb.ReadByte();
                total = rb.ReadUInt16();

                if (nItems + currentID > total)
                {
                    //If the average is less than the capacity the request returns more than is necessary
                    //So just cut the respond
                    nItems = total - currentID;
                }

                for (int j = 0; j < nItems; j++)
                {
                    byte[] tc = rb.Read(24);
                    containers.Add(new TaskContext(tc));
                }

                //Increments the amount of containers received
                received += nItems;
                toRead = total - received;
                currentID += nItems;
            } while (received < total);
            taskContexts = containers.ToArray();
            return null;
        }

        private class ReadBuffer
        {
            private byte[] readBuffer;
            private int pos;

            public ReadBuffer(byte[] buffer)
            {
                readBuffer = buffer;
                pos = 0;
            }

            public byte[] Read(int size)
            {
                if (pos + size > readBuffer.Length)
                    return null;
                
                var buff = new byte[size];
                Buffer.BlockCopy(readBuffer, pos, buff, 0, size);
                pos += size;
                return buff;
            }

            public UInt16 ReadUInt16()
            {
                return BitConverter.ToUInt16(Read(2), 0);
            }
            public Int16 ReadInt16()
            {
                return BitConverter.ToInt16(Read(2), 0);
            }
            public byte ReadByte()
            {
                return Read(1)[0];
            }
        }

        private class WriteBuffer
        {
            private List<byte> writebuffer;
            public WriteBuffer()
            {
                writebuffer = new List<byte>();
            }

            public void Write(params object[] vals)
            {
                foreach (var val in vals)
                {
                    if (Type.GetTypeCode(val.GetType()) == TypeCode.UInt16)
                    {
                        Write(BitConverter.GetBytes((UInt16)val));
                    }
                    else
                        throw new Exception("WriteBuffer need to implement conversion from type " + Type.GetTypeCode(val.GetType()));
                }
            }
            public void Write(byte[] val)
            {
                writebuffer.AddRange(val);
            }
            public byte[] GetBuffer()
            {
                return writebuffer.ToArray();
            }
        }

        #endregion Task Info

        #region Get PousEntryPoint

        /// <summary>
        /// Gets the entry points of the pou specified by the flag, group and index
        /// </summary>
        public string GetPouEntryPoint(int lowID, int hiID, out uint[] pous)
        {
            pous = new uint[0];

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            var nPous = (hiID - lowID) + 1;
            int currentPou = lowID;
            var req = new byte[sizeof(UInt16) + sizeof(UInt16)];

            int respBodySize = (nPous * 4);
            int respSize = 1 + respBodySize;
            var resp = new byte[respSize];

            //Check if the whole message fits the buffer
            if (respSize <= GetMaxReceiveSize(6))
            {
                int respFrameSize = respSize;
                var respFrame = new byte[respFrameSize];

                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nPous), 0, req, 0, sizeof(UInt16));
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)currentPou), 0, req, 2, sizeof(UInt16));

                var err = ExecuteCommand(Commands.GetPouEntryPoint, req, true, respFrame, ref respFrameSize, GetTimeout());
                if (!String.IsNullOrEmpty(err))
                    return err;

                if (respFrame[0] != 0)
                    return CommErr.GetErrDescr(CommErr.SetErr(Err.Master_PouEntryPointInvalid, nPous, currentPou));

                //Copy the buffer
                Buffer.BlockCopy(respFrame, 1, resp, 0, respFrameSize - 1);
            }
            else
            {
                int currentNPous = 0;
                int pousStepSize = (GetMaxReceiveSize(6) - 1) / 4;
                int localRespSize = 1 + pousStepSize * 4;
                var localRespFrame = new byte[localRespSize];

                int pouGot = 0;
                do
                {
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)pousStepSize), 0, req, 0, sizeof(UInt16));
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)(currentPou + pouGot)), 0, req, 2, sizeof(UInt16));

                    var err = ExecuteCommand(Commands.GetPouEntryPoint, req, true, localRespFrame, ref localRespSize, GetTimeout());
                    if (!String.IsNullOrEmpty(err))
                        return err;

                    if (localRespFrame[0] != 0)
                        return CommErr.GetErrDescr(CommErr.SetErr(Err.Master_PouEntryPointInvalid, pousStepSize, currentPou));

                    Buffer.BlockCopy(localRespFrame, 1, resp, pouGot * 4, localRespSize - 1);

                    pouGot += pousStepSize;
                    currentNPous += pousStepSize;

                    if (pouGot + pousStepSize > nPous)
                        pousStepSize = nPous - pouGot;
                } while (currentNPous < nPous);
            }

            pous = new uint[nPous];
            for (int pou = 0; pou < nPous; pou++)
                pous[pou] = BitConverter.ToUInt32(resp, pou * 4);

            return null;
        }
        #endregion Get PousEntryPoint

        #region Clear Load Download Start App

        /// <summary>
        /// Clears the application
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string ClearApp()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var resp = new byte[sizeof(Int32)];
            var respsize = resp.Length;

            var err = Proto.ExecuteCommand(Commands.ClearApp, null, false, resp, ref respsize, GetTimeout(Constants.TIMEOUT_REQUEST_CLEARAPP));

            memoryInfoIsValid = false;

            if (err == Err.Ok)
            {
                var tgtedata = BitConverter.ToInt32(resp, 0);
                var tgterr = CommErrorCodes.ConvertTargetErr(tgtedata);
                if (tgterr != Err.Ok)
                {
                    return CommErr.GetErrDescr(tgterr);
                }
            }

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Loads the appplication
        /// </summary>
        /// <param name="startMode">Start marking:FACTORY_RESET = 0x0001, BACKUP_RESTORE = 0x0002, DOWNLOAD = 0x0003</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string LoadApp(AppStartMode startMode)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var req = new byte[1];
            req[0] = (byte)startMode;

            var resp = new byte[sizeof(Int32)];
            int respsize = resp.Length;

            Err err = Proto.ExecuteCommand(Commands.LoadApp, req, true, resp, ref respsize, GetTimeout());

            memoryInfoIsValid = false;

            //Validates the CommErr returned by the PLC
            if (err == Err.Ok)
            {
                var plcErr = BitConverter.ToInt32(resp, 0);
                return CommErrorCodes.ToString(plcErr);
            }

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Starts the appplication
        /// </summary>
        /// <param name="startMode">Start making:FACTORY_RESET = 0x0001, BACKUP_RESTORE = 0x0002, DOWNLOAD = 0x0003</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string StartApp(AppStartMode startMode)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var req = new byte[1] { (byte)startMode };

            var resp = new byte[sizeof(Int32)];
            int respsize = resp.Length;

            Err err = Proto.ExecuteCommand(Commands.StartApp, req, false, resp, ref respsize, GetTimeout());

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Shutdown the target
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string Shutdown(uint delay = 0)
        {
            byte[] delayed = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(delay), 0, delayed, 0, 4);

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            int respSize = 0;
            var err = Proto.ExecuteCommand(Commands.Shutdown, delayed, false, null, ref respSize, GetTimeout());

            memoryInfoIsValid = false;

            return CommErr.GetErrDescr(err);
        }

        #endregion Clear Load Download Start App

        #region Semaphores
        public string GetIDESemaphore(out SemaphoreStates[] semaphores)
        {
            semaphores = new SemaphoreStates[0];
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Limits the response
            var req = new byte[2];
            Buffer.BlockCopy(BitConverter.GetBytes(NumberOfSemaphores), 0, req, 0, 2);


            //the normal response must contains all available semaphores from device
            int respSize = 2 + (2 * NumberOfSemaphores);
            var resp = new byte[respSize];

            var err = Proto.ExecuteCommand(Commands.GetIDESemaphore, req, true, resp, ref respSize, GetTimeout());


            UInt16 maxSemaphores = BitConverter.ToUInt16(resp, 0);
            if (maxSemaphores > 0 && NumberOfSemaphores != maxSemaphores)
            {
                NumberOfSemaphores = maxSemaphores;
                return GetIDESemaphore(out semaphores);
            }


            if (err == Err.Ok)
            {
                semaphores = new SemaphoreStates[NumberOfSemaphores];
                for (int i = 0; i < NumberOfSemaphores; i++)
                    semaphores[i] = (SemaphoreStates)BitConverter.ToInt16(resp, i * 2 + 2);
            }

            return CommErr.GetErrDescr(err);
        }

        private string GetSemaphoreStatus(SemaphoreIds semaphoreId, out SemaphoreStates status)
        {
            status = SemaphoreStates.Denied;

            SemaphoreStates[] semaphores;
            var err = GetIDESemaphore(out semaphores);
            if (!String.IsNullOrEmpty(err))
                return err;
            if (semaphores.Length <= (UInt32)semaphoreId)
            {
                return CommErr.GetErrDescr(Err.Master_SemaphoreNotFound);
            }
            status = semaphores[(UInt32)semaphoreId];

            return CommErr.GetErrDescr(Err.Ok);
        }
        #endregion
        #region Breakpoints

        /// <summary>
        /// Sets a breakpoint on target
        /// </summary>
        /// <param name="info">breakpoint information</param>
        /// <param name="id">[out] breakpoint id, can be used to remove</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetBreakpoint(BreakPointInfo info, out UInt16 id)
        {
            id = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var resp = new byte[sizeof(UInt16)];
            int respSize = resp.Length;

            var breakBuf = info.GetBytes();
            var reqBuf = new byte[breakBuf.Length];

            Buffer.BlockCopy(breakBuf, 0, reqBuf, 0, breakBuf.Length);
            var err = Proto.ExecuteCommand(Commands.SetBreakpoint, reqBuf, false, resp, ref respSize, GetTimeout());

            if (err == Err.Ok)
                id = BitConverter.ToUInt16(resp, 0);

            return CommErr.GetErrDescr(err);
        }



        /// <summary>
        /// Sets a breakpoint on target
        /// </summary>
        /// <param name="info">breakpoint information</param>
        /// <param name="id">[out] breakpoint id, can be used to remove</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetDataBreakpoint(DataBreakPointInfo dinfo, BreakPointInfo info, out UInt16 id)
        {
            id = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (!memoryInfoIsValid)
            {
                return CommErr.GetErrDescr(Err.Master_MemoryInfoIsInvalid);
            }

            var resp = new byte[sizeof(UInt16)];
            int respSize = resp.Length;

            var reqPart1 = info.GetBytes();
            var reqPart2 = dinfo.GetBytes();
            var reqBuf = new byte[reqPart1.Length + reqPart2.Length];

            
            Buffer.BlockCopy(reqPart1, 0, reqBuf, 0, reqPart1.Length);
            Buffer.BlockCopy(reqPart2, 0, reqBuf, reqPart1.Length, reqPart2.Length);
            
            var err = Proto.ExecuteCommand(Commands.CmdSetDataBreakpoint, reqBuf, false, resp, ref respSize, GetTimeout());

            if (err == Err.Ok)
                id = BitConverter.ToUInt16(resp, 0);

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Removes breakpoints
        /// </summary>
        /// <param name="indexToRemove">ush_ushort of indexes of breakpoints to remove</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string RemoveBreakpoints(UInt16[] indexToRemove)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the usable buffer
            if ((2 + ((indexToRemove != null) ? indexToRemove.Length * sizeof(UInt16) : 0)) > GetMaxSendSize())
            {
                //Chunks the request
                string err = CommErr.GetErrDescr(Err.Ok);
                var maxIdxs = GetMaxSendSize(sizeof(UInt16));
                var maxChunks = (int)Math.Floor(maxIdxs / (double)sizeof(UInt16));
                if ((indexToRemove != null) && indexToRemove.Length > 0)
                {
                    int remain = indexToRemove.Length;
                    int i = 0;
                    do
                    {
                        int currSize = Math.Min(remain, maxChunks);
                        var chunk = new ushort[currSize];
                        Array.Copy(indexToRemove, i, chunk, 0, currSize);
                        err = RemoveBreakpoints(chunk);
                        if (!String.IsNullOrEmpty(err))
                            return err;
                        remain -= currSize;
                        i += currSize;
                    } while (remain > 0);
                }

                return err;
            }

            //Prepares the buffer
            int indexSize = 0;
            UInt16 nIndexes = UInt16.MaxValue;
            if (indexToRemove != null)
            {
                indexSize = indexToRemove.Length * sizeof(UInt16);
                nIndexes = (ushort)indexToRemove.Length;
            }

            var req = new byte[indexSize + (sizeof(UInt16))];
            Buffer.BlockCopy(BitConverter.GetBytes(nIndexes), 0, req, 0, sizeof(UInt16));
            int indexInBuffer = 2;

            if (nIndexes != 0xFFFF)
            {
                for (int i = 0; i < nIndexes; i++)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(indexToRemove[i]), 0, req, indexInBuffer, sizeof(UInt16));
                    indexInBuffer += sizeof(UInt16);
                }
            }

            //Prepares the expected answer
            var respSize = 0;

            return CommErr.GetErrDescr(Proto.ExecuteCommand(Commands.RemoveBreakpoint, req, true, null, ref respSize, GetTimeout()));
        }

        /// <summary>
        /// Enables or disabled created breakpoints
        /// </summary>
        /// <param name="indexToEnable">ushort of indexes to enable</param>
        /// <param name="indexToDisable">ushort of indexes to disable</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string ChangeEnableBreakpoint(UInt16[] indexToEnable, UInt16[] indexToDisable)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the usable buffer
            if ((2 + ((indexToEnable != null) ? indexToEnable.Length * sizeof(UInt16) : 0) +
                 2 + ((indexToDisable != null) ? indexToDisable.Length * sizeof(UInt16) : 0)) > GetMaxSendSize())
            {
                //Chunks the request
                string err = CommErr.GetErrDescr(Err.Ok);
                var maxIdxs = GetMaxSendSize((2 * sizeof(UInt16)));
                var maxChunks = (int)Math.Floor(maxIdxs / (double)sizeof(UInt16));
                if ((indexToEnable != null) && indexToEnable.Length > 0)
                {
                    int remain = indexToEnable.Length;
                    int i = 0;
                    do
                    {
                        int currSize = Math.Min(remain, maxChunks);
                        var chunk = new ushort[currSize];
                        Array.Copy(indexToEnable, i, chunk, 0, currSize);
                        err = ChangeEnableBreakpoint(chunk, new UInt16[0]);
                        if (!String.IsNullOrEmpty(err))
                            return err;
                        remain -= currSize;
                        i += currSize;
                    } while (remain > 0);
                }

                if ((indexToDisable != null) && indexToDisable.Length > 0)
                {
                    int remain = indexToDisable.Length;
                    int i = 0;
                    do
                    {
                        int currSize = Math.Min(remain, maxChunks);
                        var chunk = new ushort[currSize];
                        Array.Copy(indexToDisable, i, chunk, 0, currSize);
                        err = ChangeEnableBreakpoint(new UInt16[0], chunk);
                        if (!String.IsNullOrEmpty(err))
                            return err;
                        remain -= currSize;
                        i += currSize;
                    } while (remain > 0);
                }

                return err;
            }

            //Prepares the buffer
            int indexSizeEnable = 0;
            int indexSizeDisable = 0;
            UInt16 nIndexesEnable = UInt16.MaxValue;
            UInt16 nIndexesDisable = UInt16.MaxValue;
            if (indexToEnable != null)
            {
                indexSizeEnable = indexToEnable.Length * sizeof(UInt16);
                nIndexesEnable = (UInt16)indexToEnable.Length;
            }

            if (indexToDisable != null)
            {
                indexSizeDisable = indexToDisable.Length * sizeof(UInt16);
                nIndexesDisable = (UInt16)indexToDisable.Length;
            }

            var req = new byte[indexSizeEnable + indexSizeDisable + (2 * sizeof(UInt16))];
            Buffer.BlockCopy(BitConverter.GetBytes(nIndexesEnable), 0, req, 0, sizeof(UInt16));
            int indexInBuffer = sizeof(UInt16);

            if (nIndexesEnable != 0xFFFF)
            {
                for (int i = 0; i < nIndexesEnable; i++)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(indexToEnable[i]), 0, req, indexInBuffer, sizeof(UInt16));
                    indexInBuffer += sizeof(UInt16);
                }
            }

            Buffer.BlockCopy(BitConverter.GetBytes(nIndexesDisable), 0, req, indexInBuffer, sizeof(UInt16));
            indexInBuffer += sizeof(UInt16);
            if (nIndexesDisable != 0xFFFF)
            {
                for (int i = 0; i < nIndexesDisable; i++)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(indexToDisable[i]), 0, req, indexInBuffer, sizeof(UInt16));
                    indexInBuffer += sizeof(UInt16);
                }
            }

            //Prepares the expected answer
            var respSize = 0;

            return CommErr.GetErrDescr(Proto.ExecuteCommand(Commands.ChangeEnableBreakpoint, req, true, null, ref respSize, GetTimeout()));
        }

        /// <summary>
        /// Gets the hit counters of the specified breakpoints
        /// </summary>
        /// <param name="breakpointIndexes">Indexes of BreakpointS</param>
        /// <param name="counters">the amount of counters will be replied</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetBreakpointHitCounter(UInt16[] breakpointIndexes, out CommandBreakPoint[] breakPoints)
        {

            breakPoints = new CommandBreakPoint[0];
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Handles request splittage
            int reqSize = 2 + ((breakpointIndexes != null) ? breakpointIndexes.Length * sizeof(UInt16) : 0);
            int totalRespSize = 2 + ((breakpointIndexes != null) ? (breakpointIndexes.Length * 2 * sizeof(UInt16)) : 0);
            string err;
            if (reqSize > 8 || totalRespSize > 16)
            {
                err = CommErr.GetErrDescr(Err.Ok);
                var maxIdxs = GetMaxSendSize(sizeof(UInt16));
                var maxChunks = (int)Math.Floor(maxIdxs / (double)sizeof(UInt16));
                var maxRespIdxs = GetMaxReceiveSize(sizeof(UInt16));
                var maxRespChunks = (int)Math.Floor(maxRespIdxs / (double)(2 * sizeof(UInt16)));
                int step = 2;


                int remain = breakpointIndexes.Length;
                int i = 0;
                var chunks = new List<CommandBreakPoint>();
                do
                {
                    CommandBreakPoint[] currRes;
                    int currSize = Math.Min(remain, step);
                    var chunk = new ushort[currSize];
                    Array.Copy(breakpointIndexes, i, chunk, 0, currSize);
                    err = GetBreakpointHitCounter(chunk, out currRes);
                    if (!String.IsNullOrEmpty(err))
                        return err;
                    chunks.AddRange(currRes);
                    remain -= currSize;
                    i += currSize;
                } while (remain > 0);
                breakPoints = chunks.ToArray();
                return err;
            }

            //Prepares the req
            var nchgreqs = breakpointIndexes.Length;
            var commandReq = new byte[2 + (nchgreqs * 2)];
            var commandRespSize = nchgreqs * 2 * sizeof(UInt16);
            var commandResp = new byte[commandRespSize];

            Buffer.BlockCopy(BitConverter.GetBytes(nchgreqs), 0, commandReq, 0, sizeof(UInt16));

            for (int i = 0; i < nchgreqs; i++)
                Buffer.BlockCopy(BitConverter.GetBytes(breakpointIndexes[i]), 0, commandReq, 2 + (i * 2), sizeof(UInt16));

            //Executes the command
            err = ExecuteCommand(Commands.GetBreakpointHitCounter, commandReq, true, commandResp, ref commandRespSize, GetTimeout());
            if (!String.IsNullOrEmpty(err))
                return err;

            //Gets the responses
            breakPoints = new CommandBreakPoint[nchgreqs];
            for (int i = 0; i < nchgreqs; i++)
                breakPoints[i] = new CommandBreakPoint(breakpointIndexes[i], 0, BitConverter.ToUInt32(commandResp, i * sizeof(UInt32)));


            return err;
        }

        /// <summary>
        /// Sets the hit counter of the specified breakpoints
        /// </summary>
        /// <param name="breakpointIndexes">Indexes of BreakpointS</param>
        /// <param name="counters">the amount of counters will be replied</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetBreakpointHitCounter(UInt16 indexBreakpoint, UInt32 value)
        {

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var ncounters = 1;
            var commandReq = new byte[sizeof(UInt16) + sizeof(UInt16) + sizeof(UInt32)];


            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)ncounters), 0, commandReq, 0, sizeof(UInt16));
            Buffer.BlockCopy(BitConverter.GetBytes(indexBreakpoint), 0, commandReq, sizeof(UInt16), sizeof(UInt16));
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, commandReq, sizeof(UInt32), sizeof(UInt32));


            //Executes the command
            var respSize = 0;
            var err = Proto.ExecuteCommand(Commands.SetBreakpointHitCounter, commandReq, true, null, ref respSize, GetTimeout());

            return CommErr.GetErrDescr(err);
        }
        #endregion Breakpoints

        #region Profiling
        /// <summary>
        /// Starts the profiling on target
        /// </summary>
        /// <param name="result">[out] ProfilingStartStatus normal or something wrong</param>
        /// <param name="mode">Profiling mode yo want to use</param>
        /// <returns></returns>
        public string StartProfiling(out ProfilingStartStatus result, ProfilingMode mode)
        {
            profilingMode = mode;
            result = ProfilingStartStatus.VM_PROFILING_NOT_AVAIL;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var resp = new byte[sizeof(UInt16)];
            int respSize = resp.Length;

            byte[] reqProfiling = null;

            if (compatibilityInfo.MinorCompatibilityVersion >= 8)
            {
                reqProfiling = new byte[1];
                reqProfiling[0] = (byte)mode;
            }

            var err = Proto.ExecuteCommand(Commands.StartProfiling, reqProfiling, false, resp, ref respSize, GetTimeout());
            if (err == Err.Ok)
            {
                var profilingStartStatus = (ProfilingStartStatus)BitConverter.ToUInt16(resp, 0);
                switch (profilingStartStatus)
                {
                    case ProfilingStartStatus.VM_PROFILING_OK:
                        err = Err.Ok;
                        break;
                    case ProfilingStartStatus.VM_PROFILING_NOT_AVAIL:
                        err = Err.Master_ProfilingOutOfMemory;
                        break;
                    default:
                        err = CommErr.SetErr(Err.Master_StartProfilingError, profilingStartStatus);
                        break;
                }
                result = profilingStartStatus;
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Stops the profiling on target
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string StopProfiling()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the answer
            var profilingEndStatusSize = sizeof(UInt16);
            var result = new byte[profilingEndStatusSize];
            int resultSize = result.Length;

            var err = Proto.ExecuteCommand(Commands.EndProfiling, null, true, result, ref resultSize, GetTimeout());
            if (err == Err.Ok)
            {
                var profilingEndStatus = (ProfilingStopStatus)BitConverter.ToUInt16(result, 0);
                if (profilingEndStatus == ProfilingStopStatus.VM_PROFILING_OK)
                {
                    err = Err.Ok;
                }
                else
                {
                    err = CommErr.SetErr(Err.Master_StopProfilingError, profilingEndStatus);
                }
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Gets the profiling data
        /// </summary>
        /// <param name="pous">a list to return the profiling info read</param>
        public string GetProfiling(out PouProfile[] pous, out ProfilingMode mode)
        {
            mode = profilingMode;
            pous = new PouProfile[0];
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            string err = null;
            const int maxResponse = 6;
            const int maxGetProfilingHeader = sizeof(UInt16);
            const int maxPofileEntry = sizeof(UInt32) + sizeof(UInt16) + 2 * sizeof(byte) + sizeof(UInt32);//all profile entry type
            var nPous = (GetMaxReceiveSize(maxResponse + maxGetProfilingHeader) / maxPofileEntry);
            const int reqSize = sizeof(UInt16) + sizeof(UInt16); //Max Profiling size response and position in profiling buffer
            var req = new byte[reqSize];
            UInt16 maxPouToGet = (UInt16)nPous;
            UInt16 pousProcessed = 0;
            using (var ms = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    //Gets the profiles from profiling buffer
                    var lastresult = ProfilingGetProfilingStatus.VM_PROFILING_NOT_AVAIL;
                    do
                    {
                        //Prepares the request
                        Buffer.BlockCopy(BitConverter.GetBytes(maxPouToGet), 0, req, 0, sizeof(UInt16));
                        Buffer.BlockCopy(BitConverter.GetBytes(pousProcessed), 0, req, sizeof(UInt16), sizeof(UInt16));


                        var respSize = maxGetProfilingHeader + (nPous * maxPofileEntry);
                        var libResp = new byte[respSize];

                        //Executes the request
                        err = ExecuteCommand(Commands.GetProfiling, req, true, libResp, ref respSize, GetTimeout());
                        if (!String.IsNullOrEmpty(err))
                            return err;

                        //Gets the result
                        lastresult = (ProfilingGetProfilingStatus)BitConverter.ToUInt16(libResp, 0);
                        switch (lastresult)
                        {
                            case ProfilingGetProfilingStatus.VM_PROFILING_NOT_AVAIL:
                                return CommErr.GetErrDescr(Err.Master_ProfilingError);
                            case ProfilingGetProfilingStatus.VM_IS_NOT_LAST_PROFILING_PACKET:
                                //There is other data to be read
                                pousProcessed += maxPouToGet;
                                break;
                            case ProfilingGetProfilingStatus.VM_PROFILING_OK:
                                break;
                        }

                        //Appends the packet to a stream
                        writer.Write(libResp, 2, respSize - 2);
                    } while (lastresult == ProfilingGetProfilingStatus.VM_IS_NOT_LAST_PROFILING_PACKET);

                    //Prepares the callout
                    writer.Flush();
                    var respContent = ms.ToArray();
                    pous = new PouProfile[respContent.Length / maxPofileEntry];

                    //Process the packets
                    for (var i = 0; i < pous.Length; i++)
                    {
                        var pou = new byte[maxPofileEntry];
                        Buffer.BlockCopy(respContent, i * maxPofileEntry, pou, 0, maxPofileEntry);
                        pous[i] = new PouProfile(pou);
                    }

                }
            }

            return err;
        }



        #endregion Profiling

        #region Full Download

        /// <summary>
        /// Main procedure to download a binary file to target
        /// </summary>
        /// <param name="settings">download settings</param>
        /// <returns></returns>
        public string FullDownloadProcedure(FullDownloadSettings settings)
        {
            String err = null;

            //Check the user for abort
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Init));
            if (settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort)))
            {
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.FinalOperations));
                return null;
            }

            if (!string.IsNullOrEmpty(settings.Filename) && !File.Exists(settings.Filename))
            {
                err = Resources.Resources.FullDownloadBinNotFound;
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                return err;
            }

            //Starts the download procedure
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Starting));

            //Prepares the Mass Storage Transfer mode
            if (settings.BinaryData == null || settings.BinaryData.Length == 0)
            {
                settings.BinaryData = File.ReadAllBytes(settings.Filename);
            }
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.BinaryLoaded, settings.BinaryData.Length));

            //Sets the DOWNLOAD_EVENT as ON
            StartIDEEvent(EventIds.Download);


            //Reads the download semaphore
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.CurrentOperation, Resources.Resources.FullDownloadReadSema));
            SemaphoreStates semaphoreStatus;
            err = GetSemaphoreStatus(SemaphoreIds.Download, out semaphoreStatus);

            //Error on reading... something wrong, stops
            if (!string.IsNullOrEmpty(err))
            {
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                //Sets the DOWNLOAD_EVENT as OFF
                EndIDEEvent(EventIds.Download);
                return err;
            }

            //Check the semaphore status
            if (semaphoreStatus == SemaphoreStates.Wait)
            {
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.WaitingForDownloadPermission));

                //Waits for download permission
                bool wait = false;
                wait = settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.WaitingForDownloadPermissionBypass));
                while (!wait)
                {
                    //Check for abort
                    if (settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort)))
                    {
                        //Sets the DOWNLOAD_EVENT as OFF
                        EndIDEEvent(EventIds.Download);
                        return Resources.Resources.FullDownloadAbort;
                    }

                    TaskUtils.Delay(100);

                    //Reads the semaphore
                    err = GetSemaphoreStatus(SemaphoreIds.Download, out semaphoreStatus);
                    if (!String.IsNullOrEmpty(err))
                    {
                        settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                        return err;
                    }

                    //There is no problem, and can move on
                    if (semaphoreStatus == SemaphoreStates.Clear)
                    {
                        wait = true;
                        settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.WaitingForDownloadPermissionAllowed));
                    }
                    else
                    {
                        wait = settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.WaitingForDownloadPermissionBypass));
                    }
                }
            }

            //Check the semaphore status
            if (semaphoreStatus == SemaphoreStates.Denied)
            {
                if (!settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.WaitingForDownloadPermissionDenied)))
                {
                    //Stops the download procedure
                    err = Resources.Resources.FullDownloadPermissionDenied;
                    settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                    //Sets the DOWNLOAD_EVENT as OFF
                    EndIDEEvent(EventIds.Download);
                    return err;
                }
            }

            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.ReadyToStart));


            //Clear PLC
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.CurrentOperation, Resources.Resources.FullDownloadClearing));
            err = ClearApp();
            if (!string.IsNullOrEmpty(err))
            {
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                //Sets the DOWNLOAD_EVENT as OFF
                EndIDEEvent(EventIds.Download);
                return err;
            }

            //Continues the process
            if (!settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort)))
            {

                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.CurrentOperation, Resources.Resources.FullDownloadDownloading));
                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadStarted, settings.BinaryData.Length));
                err = FullDownload(settings.BinaryData, settings.Flags, () =>
                {
                    return settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort));
                }, progressDownload =>
                {
                    settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadProgress, progressDownload));
                }, settings.Encryption, settings.Password);

                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Downloaded));
                if (!string.IsNullOrEmpty(err))
                {
                    settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                }
                else
                {
                    settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadCompleted));
                    if (settings.DoNotLoadApp)
                    {
                        settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadSuccess));
                    }
                    else
                    {
                        //Loads the app
                        settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.CurrentOperation, Resources.Resources.FullDownloadLoading));
                        AppStartMode appStartMode = AppStartMode.Download;
                        err = LoadApp(appStartMode);
                        if (string.IsNullOrEmpty(err))
                        {
                            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.ApplicationLoaded));
                            //Starts the application
                            if (!settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.ApplicationStarting)))
                            {
                                settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.CurrentOperation, Resources.Resources.FullDownloadStarting));
                                err = StartApp(appStartMode);
                                if (string.IsNullOrEmpty(err))
                                {
                                    settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.ApplicationStarted));
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(err))
                        {
                            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.Error, err));
                            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadFailed));
                        }
                        else
                        {
                            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadSuccess));
                        }
                    }
                }
            }

            object val;

            //Gets the project Info
            if (string.IsNullOrEmpty(GetRTOption(RTOptions.CommissioningCrc, out val)))
            {
                commissioningCrcinfo = (CommissioningCrcInfo)val;
            }

            if (string.IsNullOrEmpty(GetRTOption(RTOptions.ContainerInfo, out val)))
            {
                containerInfo = (ContainerInfo)val;
            }


            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadEnded));

            //Sets the DOWNLOAD_EVENT as OFF
            EndIDEEvent(EventIds.Download);
            settings.DownloadProcess(new DownloadProcessInfo(DownloadStatus.FinalOperations));

            return err;
        }

        /// <summary>
        /// Transfer the specified filename to target
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullDownload(byte[] filecontent, DownloadFlags flags, Func<bool> NeedAbort, Action<int> DownloadProcess, EncryptionType encryption = EncryptionType.None, string password = "")
        {
            if (NeedAbort()) { return CommErr.GetErrDescr(Err.Master_UserAbort); }

            byte[] filecontentEncrypted;
            switch (encryption)
            {
                case EncryptionType.None:
                    {
                        filecontentEncrypted = filecontent;
                        break;
                    }
                case EncryptionType.AES:
                    {
                        var encodeErr = CommSecurity.AES.Encode(filecontent, 0, filecontent.Length, password, out filecontentEncrypted);
                        if (encodeErr != Err.Ok)
                            return CommErr.GetErrDescr(encodeErr);
                        break;
                    }
                case EncryptionType.Speck:
                    {
                        var encodeErr = CommSecurity.Speck.Encode(filecontent, 0, filecontent.Length, password, out filecontentEncrypted);
                        if (encodeErr != Err.Ok)
                            return CommErr.GetErrDescr(encodeErr);
                        break;
                    }
                default:
                    {
                        return CommErr.GetErrDescr(Err.Security_GenericError);
                    }
            }

            var filesize = filecontentEncrypted.Length;

            //Prepares to send the content
            int currentOffset;
            string err = FullDownloadBegin(encryption, flags, filecontentEncrypted, out currentOffset);
            if (!string.IsNullOrEmpty(err)) { return err; }

            //Sends packets until all of the file is sent
            while (currentOffset < filesize)
            {
                DownloadProcess(currentOffset);
                if (NeedAbort()) { return CommErr.GetErrDescr(Err.Master_UserAbort); }
                err = FullDownloadTransfer(filecontentEncrypted, ref currentOffset);
                if (!string.IsNullOrEmpty(err)) { return err; }
            }

            //Updates the process
            DownloadProcess(currentOffset);

            //Ends the transference
            err = FullDownloadEnd();
            return err;
        }

        /// <summary>
        /// Starts a full download procedure
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="binaryFilename"></param>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullDownloadBegin(EncryptionType encryptionType, DownloadFlags flags, byte[] filecontent, out int offset)
        {
            offset = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the max send size - header
            const int HeaderSize = 1 + 4 + 4 + 1;
            const UInt32 NOT_COMPRESSED = 0;

            //calculate Uncompressed bytes that will be sent
            var maxsize = GetMaxSendSize(6);
            var MaxUncompressedBytesToSend = maxsize - HeaderSize; //This is the size of merror filecontent bytes that will
                                                                   //send on plc (bytesreceived)

            //Gets the data to be transferred
            var dataReceived = filecontent.Slice(0, Math.Min(MaxUncompressedBytesToSend, filecontent.Length));
            var dataMayBeSent = LZ4Utils.Compress(dataReceived, CompressionLevel.Default);

            var compressFlag = COMPRESS_FLAG;
            if (dataMayBeSent.Length >= dataReceived.Length || compatibilityInfo.MinorCompatibilityVersion <= 5)
            {
                //Does not use compression
                dataMayBeSent = dataReceived;
                compressFlag = NOT_COMPRESSED;
            }

            var dataToBeSentSize = Math.Min(MaxUncompressedBytesToSend, dataMayBeSent.Length);

            //prepares data to be sent and expected result
            var encType = (Byte)encryptionType;
            var req = new byte[HeaderSize + dataToBeSentSize];
            var index = 0;
            req[index] = encType;
            index++;
            req[index] = (Byte)flags;
            index++;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)(filecontent.Length)), 0, req, index, sizeof(UInt32));
            index += sizeof(UInt32);
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)(dataToBeSentSize ^ compressFlag)), 0, req, index, sizeof(UInt32));
            index += sizeof(UInt32);

            //Copies the content
            Buffer.BlockCopy(dataMayBeSent, offset, req, index, dataToBeSentSize);
            index += dataToBeSentSize;

            var respSize = sizeof(Int32);
            var resp = new byte[respSize];
            offset += dataReceived.Length;
            if (offset > filecontent.Length)
                offset = filecontent.Length;
            Err err = Proto.ExecuteCommand(Commands.FullDownloadBegin, req, false, resp, ref respSize, GetTimeout(Constants.TIMEOUT_REQUEST_DOWNLOAD));
            startTime = DateTime.Now;
            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }
            else
            {
                return CommErr.GetErrDescr(err);
            }
        }

        /// <summary>
        /// transmitt data on memory system area
        /// </summary> 
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullDownloadTransfer(byte[] filecontent, ref int offset)
        {
            const UInt32 NOT_COMPRESSED = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the max send size - header
            const int HeaderSize = 4;

            //Checks the size
            var maxsize = GetMaxSendSize(6);
            var maxUncompressedBytesToSend = maxsize - HeaderSize;

            //Gets the data to be transferred
            var dataReceived = filecontent.Slice(offset, Math.Min(maxUncompressedBytesToSend, filecontent.Length - offset));
            var dataMayBeSent = LZ4Utils.Compress(dataReceived, CompressionLevel.Default);

            var compressFlag = COMPRESS_FLAG;
            if (dataMayBeSent.Length >= dataReceived.Length || compatibilityInfo.MinorCompatibilityVersion <= 5)
            {
                //Does not use compression
                dataMayBeSent = dataReceived;
                compressFlag = NOT_COMPRESSED;
            }
            var sizeToTransfer = Math.Min(maxUncompressedBytesToSend, dataMayBeSent.Length);

            var req = new byte[HeaderSize + sizeToTransfer];
            Buffer.BlockCopy(BitConverter.GetBytes(sizeToTransfer ^ compressFlag), 0, req, 0, HeaderSize);
            Buffer.BlockCopy(dataMayBeSent, 0, req, HeaderSize, sizeToTransfer);

            var respSize = 4;
            var resp = new byte[respSize];

            //Increments to size actually transported
            offset += dataReceived.Length;
            if (offset > filecontent.Length)
                offset = filecontent.Length;

            //Sends the command
            var err = Proto.ExecuteCommand(Commands.FullDownloadTransfer, req, false, resp, ref respSize, GetTimeout(Constants.TIMEOUT_REQUEST_DOWNLOAD));
            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }
            else
            {
                return CommErr.GetErrDescr(err);
            }
        }

        /// <summary>
        /// Ends the full download
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullDownloadEnd()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Ends sending
            var respSize = 4;
            var resp = new byte[respSize];
            var err = Proto.ExecuteCommand(Commands.FullDownloadEnd, null, false, resp, ref respSize, GetTimeout(Constants.TIMEOUT_REQUEST_DOWNLOAD));
            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Sets the IDE event on target
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string StartIDEEvent(EventIds ev)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the buffer
            var req = new byte[sizeof(UInt32)];
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)ev), 0, req, 0, sizeof(UInt32));
            int respSize = 0;

            //Sends the command
            var err = Proto.ExecuteCommand(Commands.SetIDEEvent, req, true, null, ref respSize, GetTimeout());

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Resets the IDE event on target
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string EndIDEEvent(EventIds ev)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the buffer
            var req = new byte[sizeof(UInt32)];
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)ev), 0, req, 0, sizeof(UInt32));
            int respSize = 0;

            //Sends the command
            var err = Proto.ExecuteCommand(Commands.ResetIDEEvent, req, true, null, ref respSize, GetTimeout());

            return CommErr.GetErrDescr(err);
        }
        #endregion

        #region Full Upload
        /// <summary>
        /// Main procedure to upload a file from target
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="NeedReconnect"></param>
        /// <param name="DownloadProcess"></param>
        /// <returns></returns>
        public string FullUpload(UploadTypes uploadType, out byte[] filecontent, Func<bool> NeedAbort, Action<int, int> UploadProcess, int code=0, int subCode=0, int subOffset=0, int subSize=0)
        {
            filecontent = new byte[0];
            if (NeedAbort()) { return CommErr.GetErrDescr(Err.Master_UserAbort); }

            var offset = 0;
            var size = 0;
            String err = null;
            switch (uploadType)
            {
                case UploadTypes.Snapshot:
                    {
                        offset = code;
                        break;
                    }
                case UploadTypes.AppBlock:
                    {
                        err = GetAppBlockInfo(code, subCode, out offset, out size);
                        break;
                    }
            }
                    
            if (!String.IsNullOrEmpty(err)) { return err; }

            if (subOffset + subSize < size)
            {
                //SubRead requested
                if (subOffset > 0)
                {
                    offset += subOffset;
                    size -= subOffset;
                }
                if (subSize > 0)
                {
                    size = subSize;
                }
            }

            //Prepares to receive the content
            int currentOffset;
            err = FullUploadBegin(uploadType, out filecontent, out currentOffset, offset, size);
            if (!string.IsNullOrEmpty(err)) { return err; }

            //Gets packets until all of the file is received
            while (currentOffset < filecontent.Length)
            {
                UploadProcess(currentOffset, filecontent.Length);
                if (NeedAbort()) { return CommErr.GetErrDescr(Err.Master_UserAbort); }
                err = FullUploadTransfer(uploadType, offset, ref filecontent, ref currentOffset);
                if (!string.IsNullOrEmpty(err)) { return err; }
            }

            //Updates the process
            UploadProcess(currentOffset, filecontent.Length);

            //Ends the transference
            err = FullUploadEnd();
            return err;
        }

        /// <summary>
        /// Requests the app block info (offset and size)
        /// </summary>
        /// <param name="code">Code</param>
        /// <param name="subCode">Sub Code</param>
        /// <param name="blockOffset">[out] Block Offset</param>
        /// <param name="blockSize">[out] Block Size</param>
        /// <returns>empty: OK, otherwise error message</returns>
        private string GetAppBlockInfo(int code, int subCode, out int blockOffset, out int blockSize)
        {
            blockOffset = 0;
            blockSize = 0;

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the params
            var req = new byte[sizeof(UInt16) + sizeof(UInt16)];
            int offset = 0;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)code), 0, req, offset, 2);
            offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)subCode), 0, req, offset, 2);
            offset += 2;

            //Prepares the request
            var resultSize = 2 * sizeof(UInt32);
            var result = new byte[resultSize];

            //Sends the request
            var err = Proto.ExecuteCommand(Commands.GetAppBlockInfo, req, true, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                //Reads the result
                offset = 0;
                blockOffset = (int)BitConverter.ToUInt32(result, offset);
                offset += sizeof(UInt32);
                blockSize = (int)BitConverter.ToUInt32(result, offset);
                offset += sizeof(UInt32);

                //Not available block
                if (blockOffset == 0 && blockSize == 0)
                {
                    err = CommErr.SetErr(Err.Master_AppBlockNotFound, code, subCode);
                }
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Starts a full download procedure
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="binaryFilename"></param>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullUploadBegin(UploadTypes uploadType, out byte[] filecontent, out int offset, int blockOffset = 0, int blockSize = 0)
        {
            filecontent = new byte[0];
            offset = 0;
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the max sizes
            var maxSize = GetMaxReceiveSize(6);
            const int maxSizeHeader = 4 + 4;
            var maxBodySize = (maxSize - maxSizeHeader);

            //Sets the parameters to request
            var req = new byte[2 + 4 + 4 + 4];
            int reqOffset = 0;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)uploadType), 0, req, reqOffset, sizeof(UInt16)); //UploadType
            reqOffset += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)maxBodySize), 0, req, reqOffset, sizeof(UInt32)); //The max size that could be sent by Target
            reqOffset += sizeof(UInt32);
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)blockOffset), 0, req, reqOffset, sizeof(UInt32)); //Block Offset
            reqOffset += sizeof(UInt32);
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)blockSize), 0, req, reqOffset, sizeof(UInt32)); //block Size
            reqOffset += sizeof(UInt32);
            var resultSize = maxSize;
            var result = new byte[resultSize];

            //Sends the camptures the snapshot
            var err = Proto.ExecuteCommand(Commands.FullUploadBegin, req, false, result, ref resultSize, GetTimeout());

            if (err == Err.Ok)
            {
                reqOffset = 0;

                //Parses the result
                var resCode = BitConverter.ToInt32(result, reqOffset);
                err = CommErrorCodes.ConvertTargetErr(resCode);
                reqOffset += sizeof(UInt32);

                if (err == Err.Ok)
                {
                    //Gets the file size
                    var contentSize = BitConverter.ToInt32(result, reqOffset);
                    if (contentSize <= 0)
                        return CommErr.GetErrDescr(Err.SnapShot_Invalid);

                    //A requested block cannot be larger than the size asked for
                    if (blockSize > 0 && contentSize > blockSize)
                        return CommErr.GetErrDescr(Err.SnapShot_Invalid);

                    reqOffset += sizeof(int);

                    //Gets the content
                    var receivedSize = Math.Min(contentSize, maxBodySize);
                    filecontent = new byte[contentSize];
                    Buffer.BlockCopy(result, reqOffset, filecontent, 0, receivedSize);
                    offset = receivedSize;

                    if (uploadType == UploadTypes.Snapshot)
                    {
                        //Validates the content
                        if (Encoding.ASCII.GetString(filecontent, 0, "Snapshot".Length) != "Snapshot")
                            return CommErr.GetErrDescr(Err.Master_SnapshotSignatureNotValid);
                    }
                }
                return CommErrorCodes.ToString(resCode);
            }
            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// transmitt data on memory system area
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullUploadTransfer(UploadTypes uploadType, int blockOffset, ref byte[] filecontent, ref int offset)
        {
            //Calculates the new request size
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Gets the max size
            var maxSize = GetMaxReceiveSize(6) - 4;

            //Checks the remain size
            if ((filecontent.Length - offset) < maxSize)
            {
                maxSize = filecontent.Length - offset;
            }

            //Sets the content to request
            var req = new byte[2 + 4 + 4];
            var reqOffset = 0;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)uploadType), 0, req, reqOffset, sizeof(UInt16));
            reqOffset += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(blockOffset+offset), 0, req, reqOffset, sizeof(UInt32));
            reqOffset += sizeof(UInt32);
            Buffer.BlockCopy(BitConverter.GetBytes(maxSize), 0, req, reqOffset, sizeof(UInt32));

            //Prepares the buffer to receive
            int resultSize = 4 + maxSize;
            byte[] result = new byte[resultSize];

            //Sends the command
            var err = Proto.ExecuteCommand(Commands.FullUploadTransfer, req, false, result, ref resultSize, GetTimeout());
            if (err == Err.Ok)
            {
                reqOffset = 0;

                //Gets the code 
                var resCode = BitConverter.ToInt32(result, reqOffset);
                err = CommErrorCodes.ConvertTargetErr(resCode);
                reqOffset += sizeof(UInt32);

                //Parses the result
                if (err == Err.Ok)
                {
                    Buffer.BlockCopy(result, reqOffset, filecontent, offset, maxSize);
                    offset += maxSize;
                }

                return CommErrorCodes.ToString(resCode);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Ends the full upload
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        private string FullUploadEnd()
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Ends sending
            var respSize = 4;
            var resp = new byte[respSize];
            var err = Proto.ExecuteCommand(Commands.FullUploadEnd, null, false, resp, ref respSize, GetTimeout());

            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;

            return CommErr.GetErrDescr(err);
        }
        #endregion

        #region Onlinechange
        public string OnLineChanges(List<OnLineChangeInfo> changes, Guid compilationId, uint binaryCrc, uint sourcesCrc, OnDownloadProcessDelegate DownloadProcess)
        {
            //Cancels run() call if we got a cancel 
            bool abort = DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort));
            if (abort)
            {
                return CommErr.GetErrDescr(Err.Master_UserAbort);
            }

            //Init transfer
            var err = OnLineChangesBegin(changes.Count(item => item.Action == OnLineChangeAction.Add));
            if (String.IsNullOrEmpty(err))
            {
                int index;
                //Do deletes
                foreach (var item in changes.Where(item => item.Action == OnLineChangeAction.Remove))
                {
                    abort = DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort));
                    if (abort)
                    {
                        err = CommErr.GetErrDescr(Err.Master_UserAbort);
                        break;
                    }
                    DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadProgress, 0));
                    err = OnLineChangesRemovePou(item.Id);
                    if (!String.IsNullOrEmpty(err))
                        break;
                }

                //Do adds
                index = 0;
                if (String.IsNullOrEmpty(err))
                    foreach (var item in changes.Where(item => item.Action != OnLineChangeAction.Remove))
                    {
                        abort = DownloadProcess(new DownloadProcessInfo(DownloadStatus.Abort));
                        if (abort)
                        {
                            err = CommErr.GetErrDescr(Err.Master_UserAbort);
                            break;
                        }
                        err = OnLineChangesAddPou(item.Id, item.Content, DownloadProcess, index);
                        index += item.Content.Length;
                        if (!String.IsNullOrEmpty(err))
                            break;
                    }
            }

            //End transfer
            if (String.IsNullOrEmpty(err))
                err = OnLineChangesEnd(true, compilationId, binaryCrc, sourcesCrc);
            else
                err = OnLineChangesEnd(false, Guid.Empty, 0, 0);//Do not update any CRC in cancel case

            return err;
        }

        private string OnLineChangesBegin(int pouToAdd)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the msg
            var respSize = 4;
            var resp = new byte[respSize];
            var req = new byte[sizeof(UInt16)];
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)pouToAdd), 0, req, 0, sizeof(UInt16));


            //Executes command
            var err = Proto.ExecuteCommand(Commands.OnLineChangesBegin, req, true, resp, ref respSize, GetTimeout());
            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }


            return CommErr.GetErrDescr(err);
        }

        private string OnLineChangesAddPou(short pouID, byte[] data, OnDownloadProcessDelegate DownloadProcess, int progress)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the msg
            var resp = new byte[0];
            Err err = Err.Target_GenericError;

            DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadProgress, progress));
            //Gets the max size of the request
            var maxsize = GetMaxSendSize(6);

            if (data.Length > (maxsize - sizeof(UInt16)))
            {
                var currentByte = 0;
                int hSize = 0; //The tx header
                var header = new byte[6];
                //Sets the begin parameter
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x0A), 0, header, hSize, sizeof(UInt16));
                hSize += sizeof(UInt16);
                Buffer.BlockCopy(BitConverter.GetBytes((UInt32)data.Length), 0, header, hSize, sizeof(UInt32));
                hSize += sizeof(UInt32);
                //Executes command
                var respsize = 4;
                resp = new byte[respsize];
                //Executes command
                err = Proto.ExecuteCommand(Commands.OnLineChangesTransfer, header, true, resp, ref respsize, GetTimeout());

                //No fails, sends the rest
                if (err == Err.Ok)
                {
                    int nSize;
                    do
                    {
                        //The extra info for each transfer
                        var headerSize = sizeof(UInt16) +   /*Request Type OLC_CHG_TRANSFER*/
                                         sizeof(UInt32) +   /*Offset*/
                                         sizeof(UInt32);    /*Size*/

                        //Sends a small chunk
                        var wrMax = maxsize - headerSize;

                        //If is the last chunk
                        if ((data.Length - currentByte) < wrMax)
                        {
                            wrMax = data.Length - currentByte;
                        }

                        nSize = 0;
                        header = new byte[sizeof(UInt16) + sizeof(UInt32) + sizeof(UInt32) + wrMax];

                        //Calls the OnlinechangeTransfer
                        Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x0B), 0, header, nSize, sizeof(UInt16));
                        nSize += sizeof(UInt16);
                        Buffer.BlockCopy(BitConverter.GetBytes((UInt32)currentByte), 0, header, nSize, sizeof(UInt32));
                        nSize += sizeof(UInt32);

                        Buffer.BlockCopy(BitConverter.GetBytes((UInt32)wrMax), 0, header, nSize, sizeof(UInt32));
                        nSize += sizeof(UInt32);

                        Buffer.BlockCopy(data, currentByte, header, nSize, wrMax);
                        nSize += wrMax;

                        err = Proto.ExecuteCommand(Commands.OnLineChangesTransfer, header, true, resp, ref respsize, GetTimeout());

                        currentByte += wrMax;

                        DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadProgress, progress + (currentByte * 100 / data.Length)));

                    } while (err == Err.Ok && currentByte < data.Length);

                    int sendData = data.Length;
                    if (err != Err.Ok)
                        sendData = 0;

                    //End - calls the OnlinechangeTransfer to end transfer
                    header = new byte[6];
                    nSize = 0;
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x0C), 0, header, nSize, sizeof(UInt16));
                    nSize += sizeof(UInt16);
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt32)sendData), 0, header, nSize, sizeof(UInt32));
                    nSize += sizeof(UInt32);

                    //Executes the request
                    resp = new byte[respsize];
                    err = Proto.ExecuteCommand(Commands.OnLineChangesTransfer, header, true, resp, ref respsize, GetTimeout());
                }
            }
            else
            {
                //Prepares the small data
                var req = new byte[sizeof(UInt16) + data.Length];
                var nsize = 0;
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x01), 0, req, nsize, sizeof(UInt16));
                nsize += sizeof(UInt16);
                Buffer.BlockCopy(data, 0, req, nsize, data.Length);
                nsize += data.Length;

                var respsize = 4;
                resp = new byte[respsize];
                err = Proto.ExecuteCommand(Commands.OnLineChangesTransfer, req, true, resp, ref respsize, GetTimeout());
                DownloadProcess(new DownloadProcessInfo(DownloadStatus.DownloadProgress, progress + data.Length));
            }

            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }

            return CommErr.GetErrDescr(err);
        }

        private string OnLineChangesRemovePou(short pouid)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var req = new byte[4];
            var nsize = 0;

            //Transfer Type
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x02), 0, req, 0, sizeof(UInt16));
            nsize += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(pouid), 0, req, nsize, sizeof(Int16));
            nsize += sizeof(Int16);

            //Sends
            int respsize = sizeof(UInt32);
            var resp = new byte[respsize];
            Err err = Proto.ExecuteCommand(Commands.OnLineChangesTransfer, req, true, resp, ref respsize, GetTimeout());

            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }

            return CommErr.GetErrDescr(err);
        }

        private string OnLineChangesEnd(bool bSuccess, Guid compilationId, UInt32 binaryCrc, UInt32 sourcesCrc)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            var req = new byte[2 +   /*success*/
                               16 +  /*compilationID*/
                               4 +  /*binaryCRC*/
                               4    /*sourcesCRC*/];

            //Fills buffer with the info
            var nsize = 0;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)(bSuccess ? 1 : 0)), 0, req, nsize, sizeof(UInt16));
            nsize += sizeof(UInt16);//success
            Buffer.BlockCopy(compilationId.ToByteArray(), 0, req, nsize, 16);
            nsize += 16;//compilationID
            Buffer.BlockCopy(BitConverter.GetBytes(binaryCrc), 0, req, nsize, 4);
            nsize += 4;//binaryCRC
            Buffer.BlockCopy(BitConverter.GetBytes(sourcesCrc), 0, req, nsize, 4);
            nsize += 4;//sourcesCRC


            //Sends request
            int respsize = sizeof(UInt32);
            var resp = new byte[respsize];
            Err err = Proto.ExecuteCommand(Commands.OnLineChangesEnd, req, true, resp, ref respsize, GetTimeout());

            if (err == Err.Ok)
            {
                return CommErrorCodes.ToString(BitConverter.ToInt32(resp, 0));
            }

            return CommErr.GetErrDescr(err);
        }
        #endregion Onlinechange

        #region Security
        private String GetConnectValidation(byte[] secret, out byte[] retSecret)
        {
            retSecret = new byte[16];
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var resultSize = secret.Length;
            var result = new byte[resultSize];
            int offset = 0;
            Buffer.BlockCopy(secret, 0, result, offset, resultSize);
            offset += resultSize;

            //Prepares the response
            int respSize = sizeof(UInt16) + 16;
            var resp = new byte[respSize];

            //Call the command
            var err = ExecuteCommand(Commands.GetConnectValidation, result, true, resp, ref respSize, GetTimeout());
            if (!String.IsNullOrEmpty(err))
                return err;

            //Reads the return
            offset = 0;
            var errtgt = BitConverter.ToUInt16(resp, offset);
            offset += sizeof(UInt16);
            Buffer.BlockCopy(resp, offset, retSecret, 0, 16);
            offset += 16;

            err = CommErrorCodes.ToString(errtgt);

            return err;
        }

        /// <summary>
        /// changes the specified password
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string ChangePassword(PasswordType passwordType, ushort passwordID, string oldPassword, string newPassword)
        {

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            if (oldPassword == String.Empty)
                oldPassword = new string('\0', 16);
            else
                CommSecurity.GetPasswordHash(ref oldPassword);

            if (newPassword == String.Empty)
                newPassword = new string('\0', 16);
            else
                CommSecurity.GetPasswordHash(ref newPassword);

            //Prepares the request
            var sizePwd = oldPassword.Length;
            var resultSize = 2 + 2 + 2 + sizePwd + sizePwd;
            var result = new byte[resultSize];
            int offset = 0;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)passwordType), 0, result, offset, sizeof(UInt16));
            offset += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(passwordID), 0, result, offset, sizeof(UInt16));
            offset += sizeof(UInt16);
            Buffer.BlockCopy(BitConverter.GetBytes(sizePwd), 0, result, offset, sizeof(UInt16));
            offset += sizeof(UInt16);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(oldPassword), 0, result, offset, sizePwd);
            offset += sizePwd;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(newPassword), 0, result, offset, sizePwd);
            offset += sizePwd;

            //Prepares the response
            int respSize = sizeof(UInt16);
            var resp = new byte[respSize];

            //Call the command
            var err = ExecuteCommand(Commands.ChangePassword, result, true, resp, ref respSize, GetTimeout());
            if (!String.IsNullOrEmpty(err))
                return err;

            //Reads the return
            err = CommErrorCodes.ToString(BitConverter.ToUInt16(resp, 0));

            return err;
        }
        #endregion
        #region RT Control Options
        /// <summary>
        /// Gets the options of RT on target
        /// </summary>
        /// <param name="id">Option ID</param>
        /// <param name="value">[out] Obtained value</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string GetRTOption(RTOptions id, out object value)
        {
            value = null;

            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            //Prepares the request
            var req = new byte[2] { (byte)id, (byte)GetOptionSize(id) };
            var respSize = 1 + GetOptionSize(id); //OK or ERR-CODE + SIZE OF THE RESPONSE
            if (respSize > GetMaxReceiveSize(0))
                return CommErr.GetErrDescr(Err.Master_GetRTOptionExceedDeviceMessageBuffer);
            var resp = new byte[respSize];

            var err = ExecuteCommand(Commands.GetOption, req, true, resp, ref respSize, GetTimeout());
            if (!String.IsNullOrEmpty(err))
                return err;

            if (resp[0] == 0x01) //OK
            {
                value = GetOptionValue(id, resp.Slice(1));
            }
            else
            {
                return CommErr.GetErrDescr(Err.Master_NoDataAvailable);
            }

            return err;
        }

        /// <summary>
        /// Sets the rt option
        /// </summary>
        /// <param name="id">Option ID</param>
        /// <param name="value">[out] Error occurred</param>
        /// <returns>empty: OK, otherwise error message</returns>
        public string SetRTOption(RTOptions id, Object value)
        {
            if (!IsConnected())
            {
                return CommErr.GetErrDescr(Err.Master_NotConnected);
            }

            int sizeSetCmd = 2 + GetOptionSize(id);
            if (sizeSetCmd > GetMaxSendSize(0))
                return CommErr.GetErrDescr(Err.Master_SetRTOptionExceedDeviceMessageBuffer);

            var req = new byte[sizeSetCmd];
            req[0] = (byte)id;
            req[1] = (byte)GetOptionSize(id); //the option size
            Buffer.BlockCopy(GetOptionData(id, value), 0, req, 2, GetOptionSize(id));

            //the normal response must be OK
            int respSize = sizeof(byte);
            var resp = new byte[respSize];

            var err = ExecuteCommand(Commands.SetOption, req, true, resp, ref respSize, GetTimeout());

            if (!string.IsNullOrEmpty(err))
            {
                return err;
            }

            if (resp[0] != 0x01) //OK
            {
                err = CommErr.GetErrDescr(Err.Master_NoDataAvailable);
            }

            return err;
        }

        private int GetOptionSize(RTOptions id)
        {
            switch (id)
            {
                case RTOptions.BreakTasksMode:
                    return 1;

                case RTOptions.ControllerFeatures:
                    return 2;

                case RTOptions.OemInfo:
                    return 128;

                case RTOptions.LastErrorInfo:
                    return 16;

                case RTOptions.ReplyToBroadCast:
                    return 1;

                case RTOptions.TimeUTC:
                    return 4;

                case RTOptions.CommissioningCrc:
                    return (compatibilityInfo.MinorCompatibilityVersion <= 6) ? 16 : 22;

                case RTOptions.DisableConfigCheckOnSerial:
                case RTOptions.DisableBroadCastOnSerial:
                    return 0;

                case RTOptions.ContainerInfo:
                    return 8;

                case RTOptions.SnapShotNumber:
                    return 4;

                case RTOptions.Signature:
                    return 16;

                default:
                    return 0;
            }
        }

        private byte[] GetOptionData(RTOptions id, Object value)
        {
            switch (id)
            {
                case RTOptions.BreakTasksMode:
                    if (value is RTBreakTasksModes)
                        return new byte[] { (byte)value };
                    break;

                case RTOptions.ControllerFeatures:
                    if (value is ControllerFeatures)
                        return BitConverter.GetBytes((UInt16)value);
                    break;

                case RTOptions.OemInfo:
                    if (value is OemInfo)
                        return ((OemInfo)value).GetBytes();
                    else if (value is byte[])
                        return (byte[])value;
                    break;

                case RTOptions.ReplyToBroadCast:
                    if (value is bool)
                        return new byte[] { (byte)(((bool)value) ? 0x01 : 0x00) };
                    break;

                case RTOptions.TimeUTC:
                    if (value is DateTime)
                        return BitConverter.GetBytes(CommUtils.ToDeviceTime((DateTime)value));
                    break;

                //Read only options. Ignored silently
                case RTOptions.AltBaudrate:
                case RTOptions.CommissioningCrc:
                case RTOptions.DisableBroadCastOnSerial:
                case RTOptions.ContainerInfo:
                case RTOptions.LastErrorInfo:
                case RTOptions.SnapShotNumber:
                    break;
            }

            return new byte[0];
        }

        private Object GetOptionValue(RTOptions id, byte[] data)
        {
            int expectedSize = 0;
            switch (id)
            {
                case RTOptions.BreakTasksMode:
                    if (data.Length == 1 && Enum.IsDefined(typeof(RTBreakTasksModes), data[0]))
                        return (RTBreakTasksModes)data[0];
                    break;

                case RTOptions.OemInfo:
                    expectedSize = GetOptionSize(id);
                    if (data.Length == expectedSize)
                        return new OemInfo(data);
                    break;

                case RTOptions.LastErrorInfo:
                    expectedSize = GetOptionSize(id);
                    if (data.Length == expectedSize)
                        return new LastErrorInfo(data);
                    break;

                case RTOptions.ReplyToBroadCast:
                    if (data.Length == 1)
                        return (data[0] == 0) ? false : true;
                    break;

                case RTOptions.TimeUTC:
                    if (data.Length == 4)
                        return CommUtils.FromDeviceTime(BitConverter.ToUInt32(data, 0));
                    break;

                case RTOptions.CommissioningCrc:
                    if (compatibilityInfo.MinorCompatibilityVersion <= 6)
                    {
                        if (data.Length == 16)
                        {
                            return new CommissioningCrcInfo(new CommissioningCrcInfoV1(data));
                        }
                    }
                    else
                    {
                        if (data.Length == 22)
                        {
                            return new CommissioningCrcInfo(data);
                        }
                    }
                    break;

                case RTOptions.DisableConfigCheckOnSerial:
                case RTOptions.DisableBroadCastOnSerial:
                    return null;

                case RTOptions.ContainerInfo:
                    if (data.Length == 8)
                        return new ContainerInfo(data);
                    break;

                case RTOptions.SnapShotNumber:
                    if (data.Length == 4)
                        return new SnapshotInfo(data);
                    break;

                case RTOptions.Signature:
                    if (data.Length == 16)
                        return new SignatureInfo(data);
                    break;
            }

            return null;
        }
        #endregion RT Control Options

        #region Scan for Targets

        /// <summary>
        /// Connect to a target communication interface
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string Connect(out string warning, String password = "", int maxTransmissionBufferSize = 0)
        {
            memoryInfoIsValid = false; //invalidate the memory info
                                       // Connection 
            warning = "";
            string err = null;

            DevMaxFrameBufferSize = maxTransmissionBufferSize;

            //Connects the protocol
            Err logicalLayerErr = Proto.Connect(OnDisconnectProto);

            if (logicalLayerErr == Err.Ok)
            {
                //Check the encapsulation and transport mode supported
                if (Proto.TargetExtraData.ForceModbusEncapsulation &&
                    !(Channel is CommChannelModbus))
                {
                    return CommErr.GetErrDescr(Err.Master_TransportOrEncapsulationNotSupported);
                }

                if (Proto.TargetExtraData.ForceFramesEncapsulation &&
                    !(Channel is CommChannelFrames))
                {
                    return CommErr.GetErrDescr(Err.Master_TransportOrEncapsulationNotSupported);
                }

                //Sets some obligatory command and configuration
                err = GetCompatibilityInfo(out compatibilityInfo);

                if (String.IsNullOrEmpty(err))
                {
                    if (CompatibilityMajorVersion < compatibilityInfo.MajorCompatibilityVersion)
                    {
                        return CommErr.GetErrDescr(CommErr.SetErr(Err.Master_IncompatibilityMajor,
                                   CompatibilityMajorVersion, compatibilityInfo.MajorCompatibilityVersion));
                    }

                    if ((compatibilityInfo.Flags.HasFlag(CompatibilityInfo.CompatibilityFlags.Cpu64bit)) &&
                        !CompatibilityCpu64Bit)
                    {
                        return CommErr.GetErrDescr(Err.Master_IncompatibilityCpu64Bit);
                    }

                    if (CompatibilityMajorVersion == compatibilityInfo.MajorCompatibilityVersion)
                    {
                        if (CompatibilityMinorVersion < compatibilityInfo.MinorCompatibilityVersion)
                        {
                            warning = CommErr.GetErrDescr(CommErr.SetErr(Err.Master_IncompatibilityMinor,
                                CompatibilityMinorVersion, compatibilityInfo.MinorCompatibilityVersion));
                        }
                    }

                    //Sets some obligatory command and configuration
                    err = GetRTInfo();

                    if (String.IsNullOrEmpty(err))
                    {
                        //sets the max buffer config
                        if (DeviceFlags.HasFlag(DevFlags.ConnectionSecurityEnabled))
                        {
                            if (password != null && password != "")
                            {
                                err = SecurityConnection(password, DeviceID.ID);
                            }
                            else
                            {
                                err = CommErr.GetErrDescr(Err.Master_ConnectionPasswordWrong);
                            }
                        }

                        if (String.IsNullOrEmpty(err))
                        {
                            if (OnConnection != null)
                                OnConnection(this, new EventArgs());
                        }
                        else
                            return err;
                    }

                    object val;
                    //Read the target commissioning info
                    if (string.IsNullOrEmpty(GetRTOption(RTOptions.CommissioningCrc, out val)))
                    {
                        commissioningCrcinfo = (CommissioningCrcInfo)val;
                    }

                    if (string.IsNullOrEmpty(GetRTOption(RTOptions.ContainerInfo, out val)))
                    {
                        containerInfo = (ContainerInfo)val;
                    }

                    //If is a gateway, get the max serial configuration available
                    var chan = channel as ICommChannel2ndLevel;
                    byte[] buffExtra;
                    if ((chan != null) &&
                        (chan.BaseChannel is CommChannel485) &&
                        string.IsNullOrEmpty(GetExtraInfo(ExtraInfos.MaxSerialSpeedSupported, out buffExtra)))
                    {
                        MaxSerialSpeedSupportedInfo extra = new MaxSerialSpeedSupportedInfo(buffExtra);
                       maxSpeedSerialCfg = new SerialCfg(null)
                       {ComPort = "",BaudRate = extra.Baudrate,
                       DataBits = extra.Bits, Parity = extra.Parity, StopBits = extra.StopBits
                       };
                      
                    }

                    //Sets the ControllerFeatures
                    SetRTOption(RTOptions.ControllerFeatures, controllerFeatures);
                }
                //The application state must be checked again
                targetAppStatus = TargetAppStatus.Unknown;
            }
            else
            {
                err = CommErr.GetErrDescr(logicalLayerErr);
            }

            if (String.IsNullOrEmpty(err))
            {
                passwordConnection = password;
            }

            return err;
        }

        private string SecurityConnection(string password, UInt64 serialNumber)
        {
            var secret = CommSecurity.GenerateRandomPassword(16);
            byte[] req;

            Err err = CommSecurity.AES.Encode(secret, 0, 16, password, out req);

            if (err == Err.Ok)
            {
                byte[] secretRet;
                var errStr = GetConnectValidation(req, out secretRet);

                if (String.IsNullOrEmpty(errStr))
                {
                    byte[] resp;

                    err = CommSecurity.AES.Decode(secretRet, 0, 16, secret, out resp);
                    if (err == Err.Ok)
                    {
                        // Check for BackDoorPassword
                        var serialStr = String.Format("{0:x}", DeviceID.ID);
                        var verify = Encoding.ASCII.GetString(resp).TrimEnd('\0');
                        
                        if (serialStr == verify)
                        {
                            err = Err.Ok;
                        }
                        else
                        {
                            if (password != CommSecurity.GetPassepartout())
                            {
                                err = Err.Master_ConnectionPasswordWrong;
                            }
                        }
                    }
                }
                else
                {
                    return errStr;
                }
            }

            return CommErr.GetErrDescr(err);
        }
        
        /// <summary>
        /// Disconnect from a target communication interface
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string Disconnect()
        {
            memoryInfoIsValid = false; //invalidate the memory info
                                       //Disconnect the protocol
            var err = Proto.Disconnect();

            if (OnConnectionClose != null)
                OnConnectionClose(this, new EventArgs());

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;
            rtInfoDone = false;

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Implements the protocol on disconnection process
        /// </summary>
        /// <returns>empty: OK, otherwise error message</returns>
        public string OnDisconnectProto()
        {
            memoryInfoIsValid = false; //invalidate the memory info

            if (OnConnectionLost != null)
                OnConnectionLost(this, new EventArgs());

            //If controller is not in run mode, assume.
            targetAppStatus = TargetAppStatus.Unknown;
            rtInfoDone = false;

            return CommErr.GetErrDescr(Err.Ok);
        }
        #endregion Scan for Targets

        #region IsMaxDataPossible
        /// <summary>
        /// checks if the datasize could be stored in a response or send the message
        /// </summary>
        public bool DataCanFitResponseMessage(UInt32 dataSize)
        {
            return (dataSize <= Proto.MaxReceiveCommandDataSize) ? true : false;
        }

        /// <summary>
        /// checks if the datasize could be stored in a response or send the message
        /// </summary> 
        public bool DataCanFitSendMessage(UInt32 dataSize)
        {
            return (dataSize <= Proto.MaxSendCommandDataSize) ? true : false;
        }

        /// <summary>
        /// Gets the max data bytes that could be sent in a single message (without encapsulations)
        /// </summary>
        public int GetMaxSendSize(int subtractExtra = 0)
        {
            return Proto.GetMaxSendSize(subtractExtra);
        }
        /// <summary>
        /// Gets the max data bytes that could be received in a single message (without encapsulations)
        /// </summary>
        public int GetMaxReceiveSize(int subtractExtra = 0)
        {
            return Proto.GetMaxReceiveSize(subtractExtra);
        }
        #endregion IsMaxDataPossible

        #region SetSerialModbusNode
        /// <summary>
        /// Sets the Target Node for serial modbus communication
        /// </summary>
        /// <param name="node">ModbusNode</param>
        public void SetSerialModbusNode(byte node)
        {
            if (channel is CommChannelModbus)
                ((CommChannelModbus)channel).SetTargetNode(node);
        }
        #endregion SetSerialModbusNode

        #region ExtimatedTimeToEmptyCommQueue
        /// <summary>
        /// Gets the estimated time to empty the Comm Queue
        /// </summary>
        /// <returns>returns the time in ms</returns>
        public int ExtimatedTimeToEmptyCommQueue()
        {
            return Proto.ExtimatedTimeToEmptyCommQueue();
        }
        #endregion ExtimatedTimeToEmptyCommQueue

        #region IsConnected
        /// <summary>
        /// Returns if Master is Connected
        /// </summary>
        /// <returns>true is connected</returns>
        public bool IsConnected() { return Proto.Connected; }
        #endregion IsConnected

        /// <summary>
        /// Verify if there is an application running on PLC.
        /// </summary>
        public bool IsAppRunning()
        {
            if (targetAppStatus == TargetAppStatus.Unknown)
            {
                ProjectInfo projectInfo;
                GetProjectInfo(out projectInfo);
            }

            return (targetAppStatus == TargetAppStatus.Runnnig);
        }

        /// <summary>
        /// Sets the Action to execute when no task are active in queue command
        /// </summary>
        /// <param name="action">The desired action</param>
        public void ExectuteSafeProtoAction(Action action)
        {
            Proto.ExectuteSafeAction(action);
        }

        #region Configurations
        /// <summary>
        /// Gets the TCP/IP configuration that this master is working (null if isn't TCP)
        /// </summary>
        public TcpCfg TcpConfiguration
        {
            get
            {
                if (channel is CommChannelTcp)
                    return ((CommChannelTcp)channel).TcpConfig;
                else if (channel is ICommChannel2ndLevel)
                {
                    var chn = (ICommChannel2ndLevel)channel;
                    if (chn.BaseChannel is CommChannelTcp)
                        return ((CommChannelTcp)chn.BaseChannel).TcpConfig;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the Serial configuration that this master is working (null if isn't serial)
        /// </summary>
        public SerialCfg SerialConfiguration
        {
            get
            {
                if (channel is CommChannel485)
                    return ((CommChannel485)channel).SerialConfig;
                else if (channel is ICommChannel2ndLevel)
                {
                    var chn = (ICommChannel2ndLevel)channel;
                    if (chn.BaseChannel is CommChannel485)
                        return ((CommChannel485)chn.BaseChannel).SerialConfig;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the Bluetooth Low config that this master is working (null if isn't bluetooth)
        /// </summary>
        public BLEConfiguration BLEConfiguration
        {
            get
            {
                if (channel is CommChannelBluetoothLE)
                    return ((CommChannelBluetoothLE)channel).BLEConfig;
                else if (channel is ICommChannel2ndLevel)
                {
                    var chn = (ICommChannel2ndLevel)channel;
                    if (chn.BaseChannel is CommChannelBluetoothLE)
                        return ((CommChannelBluetoothLE)chn.BaseChannel).BLEConfig;
                }
                return null;
            }
        }
        #endregion 

        #region Compatibility Features
        /// <summary>
        /// Checks if the devcie is compatible with given version (minor and major)
        /// </summary>
        /// <param name="majorVer">Device Major version</param>
        /// <param name="minorVer">Device Minor version</param>
        /// <returns>true if compatible</returns>
        private bool DeviceIsCompatibleWith(int majorVer, int minorVer)
        {
            if (compatibilityInfo.MajorCompatibilityVersion != majorVer)
                return false;

            if (compatibilityInfo.MinorCompatibilityVersion < minorVer)
                return false;

            return true;
        }
        #endregion Compatibility Features

        enum TargetAppStatus
        {
            Unknown,
            NotPresent,
            Runnnig
        }
    }
}
