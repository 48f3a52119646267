using System;
using System.Linq;

namespace ObvaVex.Communication
{
    internal abstract class CommChannel2ndLevelBase : DisposableEntity, ICommChannel2ndLevel
    {
        private const Int32 SEND_RETRIES_MSG_LEVEL = 0;

        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        protected enum FrameType
        {
            SingleFrame = 0,
            FirstFrame = 1,
            MiddleFrame = 2,
            LastFrame = 3,

            ContinueFirstFrame = 11,
            ContinueMiddleFrame = 12,
            ContinueLastFrame = 13,

            Config = 0xFF,
            Busy = 0xAA
        }

        protected struct FrameInfo
        {
            public FrameType FrameType;
            public Byte[] Payload;
            public UInt16 PayloadSize;

            public FrameInfo(FrameType frameType, Byte[] payload)
            {
                this = new FrameInfo();
                this.FrameType = frameType;
                Payload = payload;
                PayloadSize = (UInt16)payload.Length;
            }
        }

        /// <summary>
        /// Diferent behaviour for SerialCommunication / BluetoothLE
        /// </summary>
        protected struct Specs
        {
            /// <summary>
            /// Define how many retries have to be done before giving up receiving
            /// </summary>
            public Int32 DefaultRetries;
            /// <summary>
            /// Define the Frame header size. SequenceId + FrameType + PayloadSize
            /// </summary>
            public Int32 HeaderSize;
            /// <summary>
            /// Define the Frame payload size offset in the header
            /// </summary>
            public Int32 PayloadSizeOffset;
            /// <summary>
            /// Define the Frame payload size in bytes
            /// </summary>
            public Int32 PayloadSizeSize;
            /// <summary>
            /// Define the Frame footer = checksum size
            /// </summary>
            public Int32 FooterSize;
        }

        /// <summary>
        /// Refers to the physical channel behind this Communication Channel
        /// Must be set by the derived class when Opening/Closing the desired connection type
        /// </summary>
        protected ICommChannel channel;

        /// <summary>
        /// Byte positions and sizes that send/receive operations will use in order to build the frame
        /// </summary>
        protected Specs specs = new Specs();

        /// <summary>
        /// Tracks if the configuration was done
        /// </summary>
        protected Boolean configured;

        /// <summary>
        /// Buffer used to store the data received from the serial port once the whole command message was received.
        /// All Receive() operations will receive the data from this buffer
        /// Increased after getting the real device configuration, at GetConfiguration()
        /// </summary>
        protected Byte[] receiveMsgBuffer;

        /// <summary>
        /// Current sequence used in order to know what packet is received
        /// </summary>
        private Byte currentSequenceId = 18;

        /// <summary>
        /// Allow to override the modbus address of the device when communicating through RTU channel
        /// </summary>
        protected Int32 overrideAddress = -1;

        /// <summary>
        /// Number of bytes used to specify the message length in the first frame
        /// </summary>
        protected Int32 messageLengthSize;

        /// <summary>
        /// Maximum amount of data that frames payload can have
        /// </summary>
        private Int32 maxPayloadSize;

        /// <summary>
        /// The amount of bytes of the received message
        /// </summary>
        private int receivedMsgBytes;

        /// <summary>
        /// Delays the Receive function while waiting for data
        /// </summary>
        private Int32 exeDelay;

        /// <summary>
        /// Builds a frame with the header, payload and footer
        /// </summary>
        protected abstract Byte[] Box(Byte sequenceId, FrameType frameType, Byte[] payload);

        /// <summary>
        /// Extracts the sequence id, frame type and payload from a frame
        /// </summary>
        protected abstract Byte[] UnBox(Byte[] frame, out Byte sequenceId, out FrameType frameType);

        /// <summary>
        /// Returns the general error in case no more retries and still unsuccessful receive
        /// </summary>
        /// <param name="frameInfo"></param>
        /// <returns></returns>
        protected virtual Err ReceiveFrame(out FrameInfo frameInfo)
        {
            Err ret = Err.Ok;
            UInt16 payloadSize;
            Byte[] frame;
            Byte[] payload;
            Byte sequenceId;
            FrameType frameType;

            do
            {
                frameInfo = new FrameInfo();

                // Create frame to receive the header
                frame = new Byte[specs.HeaderSize];
                ret = ReceiveHeader(frame);
                if (ret != Err.Ok)
                {
                    return ret;
                }

                // Get message [payloadSize]
                payloadSize = GetPayloadSize(frame);
                if (payloadSize < 0)
                {
                    return CommErr.SetErr(Err.Layer2ndLevel_InvalidResponse, payloadSize);
                }

                // Resize frame and receive the rest of the frame
                Array.Resize(ref frame, specs.HeaderSize + payloadSize + specs.FooterSize);
                ret = channel.Receive(frame, specs.HeaderSize, payloadSize + specs.FooterSize);
                if (ret != Err.Ok)
                {
                    return ret;
                }

                // Get message [frameType] [payload]
                payload = UnBox(frame, out sequenceId, out frameType);
                frameInfo.PayloadSize = payloadSize;
                frameInfo.FrameType = frameType;
                frameInfo.Payload = payload;

                // If received sequenceId is newer, abort. Else ignore it and receive next
                if (SequenceIdIsNewer(sequenceId))
                {
                    return Err.Layer2ndLevel_SequenceIdNotMatch;
                }
            } while (SequenceIdIsOlder(sequenceId));

            return ret;
        }

        protected virtual Err GetConfig()
        {
            ReceiveBufferSize = 0;
            SendBufferSize = 0;
            SetReceiveTimeout(MinReceiveTimeout);

            Err ret = Err.Ok;
            Byte[] configFrame = new Byte[2];
            Int32 configFrameIndex = 0;
            Byte[] frame;
            FrameInfo frameInfo;

            // Fill config packet with the host buffer size that can be sent.
            configFrame[configFrameIndex++] = (Byte)(DevMaxFrameBufferSize >> 8);
            configFrame[configFrameIndex++] = (Byte)(DevMaxFrameBufferSize & 0xFF);

            // Get sequence
            this.currentSequenceId = this.GetNewSequenceID();

            // Get config packet
            frame = this.Box(this.currentSequenceId, FrameType.Config, configFrame);

            // Send configuration request
            ret = channel.Send(frame, 0, frame.Length);
            if (ret != Err.Ok)
            {
                return ret;
            }

            // Read the answer
            frameInfo = new FrameInfo();
            ret = this.ReceiveFrame(out frameInfo);
            if (ret != Err.Ok)
            {
                return ret;
            }

            //check payload lenght and type
            if (frameInfo.PayloadSize < 12)
            {
                return CommErr.SetErr(Err.Layer2ndLevel_InvalidResponse, frameInfo.PayloadSize);
            }

            CommConfiguration configuration = new CommConfiguration(frameInfo.Payload);

            // Check that target version is the one expected
            if (configuration.TargetVersion != 1)
            {
                return CommErr.SetErr(Err.Layer2ndLevel_TargetVersionNotMatch, configuration.TargetVersion, 1);
            }

            // Set the protocol limitations: How much bytes of data we will be receiving. It does not depend on the device size
            DevMaxFrameBufferSize = configuration.TargetFrameSize;
            ReceiveBufferSize = configuration.TargetFrameSize;
            SendBufferSize = configuration.TargetFrameSize;

            receiveMsgBuffer = new Byte[configuration.TargetMaxSendMessageSize];

            // Calculate max payload size and store frame size for later use
            maxPayloadSize = configuration.TargetFrameSize - specs.HeaderSize - specs.FooterSize;

            Config = configuration;

            configured = true;

            return ret;
        }

        protected Err ReceiveHeader(Byte[] buffer)
        {
            Err ret = Err.Ok;
            byte seq = 0;
            FrameType fT = FrameType.Busy;
            for (; ; )
            {
                ret = channel.Receive(buffer, 0, specs.HeaderSize);
                if (ret == Err.Ok)
                {
                    this.UnBox(buffer, out seq, out fT);
                    if (fT == FrameType.Busy)
                    {
                        continue;
                    }
                    break;
                }
                else if (channel.Available <= 0)//No data left to read, give up.
                {
                    break;
                }
            }

            return ret;
        }

        protected Err ReceiveAck(FrameType frameType)
        {
            FrameInfo frameInfo;

            Err ret = this.ReceiveFrame(out frameInfo);
            if (ret != Err.Ok)
            {
                return ret;
            }

            if (frameInfo.FrameType != frameType)
            {

                return CommErr.SetErr(Err.Layer2ndLevel_InvalidAckType, frameInfo.FrameType, frameType);
            }
            else if (frameInfo.PayloadSize > 0)
            {
                Int32 errorCode = BitConverter.ToInt32(frameInfo.Payload, 0);
                return CommErr.SetErr(Err.Layer2ndLevel_AbortReceived, errorCode);
            }

            return ret;
        }

        protected Byte GetNewSequenceID()
        {
            return (Byte)((this.currentSequenceId == 255) ? 1 : (this.currentSequenceId + 1));
        }

        protected Byte GetPreviousSequenceID()
        {
            return (Byte)((this.currentSequenceId == 1) ? 255 : (this.currentSequenceId - 1));
        }

        private Err Request(Byte[] buffer, Int32 offset, Int32 count)
        {
            FrameInfo frameInfo;
            // If not configured, send without 2nd level (I.e. Get config)
            if (!configured)
            {
                return channel.Send(buffer, offset, count);
            }

            // Use the real message
            Byte[] data = new Byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);

            Err ret = Err.Ok;
            frameInfo = new FrameInfo();

            Int32 dataCounter = 0;

            // SingleFrame request
            if (data.Length < this.maxPayloadSize)
            {
                // Create and send SingleFrame
                frameInfo = new FrameInfo(FrameType.SingleFrame, data);
                ret = SendRequest(frameInfo);
                if (ret != Err.Ok)
                {
                    return ret;
                }
                // Read answer
                ret = this.ReceiveAnswer();
            }
            // MultiFrame request
            else {
                Int32 payloadSize = 0;
                Int32 dataToWrite = 0;


                // Create and send FirstFrame
                frameInfo = FillFrame(data, dataCounter, FrameType.FirstFrame, maxPayloadSize, out dataToWrite);
                dataCounter += dataToWrite;

                ret = SendRequest(frameInfo);
                if (ret != Err.Ok)
                {
                    return ret;
                }
                // Receive Ack and retry if needed
                ret = this.Retry(() => this.ResendRequest(), () => this.ReceiveAck(frameInfo.FrameType));
                if (ret != Err.Ok)
                {
                    return ret;
                }

                payloadSize = frameInfo.PayloadSize;

                while (dataCounter < data.Length)
                {
                    if ((dataCounter + this.maxPayloadSize) < data.Length)
                    {
                        frameInfo = FillFrame(data, dataCounter, FrameType.MiddleFrame, maxPayloadSize, out dataToWrite);
                    }
                    else {
                        frameInfo = FillFrame(data, dataCounter, FrameType.LastFrame, maxPayloadSize, out dataToWrite);
                    }
                    dataCounter += dataToWrite;

                    ret = SendRequest(frameInfo);
                    if (ret != Err.Ok)
                    {
                        return ret;
                    }
                    // Break out of cycle if last frame was sent
                    if (frameInfo.FrameType != FrameType.MiddleFrame)
                    {
                        break;
                    }

                    ret = this.Retry(() => this.ResendRequest(), () => this.ReceiveAck(frameInfo.FrameType));
                    if (ret != Err.Ok)
                    {
                        return ret;
                    }
                    payloadSize += frameInfo.PayloadSize;
                }
                // Read answer
                ret = this.ReceiveAnswer();
            }
            return ret;
        }

        private Err SendRequest(FrameInfo frameInfo)
        {
            this.currentSequenceId = this.GetNewSequenceID();
            this.boxSended = this.Box(this.currentSequenceId, frameInfo.FrameType, frameInfo.Payload);

            return channel.Send(this.boxSended, 0, this.boxSended.Length);
        }

        private Byte[] boxSended;
        private Err ResendRequest()
        {
            return channel.Send(this.boxSended, 0, this.boxSended.Length);
        }

        /// <summary>
        /// Should not return error if the resulting message was received, but there is no data.
        /// Err.OK should be returned with receivedMsgBytes = 0
        /// </summary>
        /// <returns></returns>
        private Err ReceiveAnswer()
        {
            FrameInfo frameInfo = new FrameInfo();
            Err ret = Err.Ok;

            this.channel.SetReceiveTimeout(this.exeDelay);

            // Receive answer header
            ret = this.Retry(() => this.ResendRequest(), () => { ret = this.ReceiveFrame(out frameInfo); return ret; });
            if (ret != Err.Ok)
            {
                this.currentSequenceId = this.GetPreviousSequenceID();
                return ret;
            }

            Int32 messageBytes = 0;

            switch (frameInfo.FrameType)
            {
                case FrameType.SingleFrame:
                    if (!this.FitsInMessageBuffer(frameInfo, messageBytes))
                    {
                        return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, frameInfo.Payload.Length);
                    }
                    messageBytes = this.StoreFrame(frameInfo, messageBytes);
                    break;
                case FrameType.FirstFrame:
                    UInt32 messageLength = 0;
                    ret = this.CheckMessageLength(frameInfo, out messageLength);
                    if (ret != Err.Ok)
                    {
                        return ret;
                    }

                    if (!this.FitsInMessageBuffer(frameInfo, messageBytes))
                    {
                        return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, frameInfo.Payload.Length);
                    }
                    messageBytes = this.StoreFrame(frameInfo, messageBytes);

                    ret = this.SendContinue(frameInfo.FrameType);
                    if (ret != Err.Ok)
                    {
                        return ret;
                    }

                    do
                    {
                        ret = this.Retry(() => this.ResendRequest(), () => { ret = this.ReceiveFrame(out frameInfo); return ret; });
                        if (ret != Err.Ok)
                        {
                            return ret;
                        }

                        if (!this.FitsInMessageBuffer(frameInfo, messageBytes))
                        {
                            return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, messageBytes + frameInfo.Payload.Length);
                        }
                        messageBytes = this.StoreFrame(frameInfo, messageBytes);

                        if (frameInfo.FrameType == FrameType.MiddleFrame)
                        {
                            ret = this.SendContinue(frameInfo.FrameType);
                            if (ret != Err.Ok)
                            {
                                return ret;
                            }
                        }
                    } while (frameInfo.FrameType == FrameType.MiddleFrame);

                    if (messageBytes != (Int32)messageLength)
                    {
                        return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, messageBytes);
                    }
                    break;
                default:
                    return CommErr.SetErr(Err.Layer2ndLevel_UnknownResponseType, frameInfo.FrameType);
            }

            this.receivedMsgBytes = messageBytes;
            return ret;
        }

        private Err CheckMessageLength(FrameInfo frameInfo, out UInt32 expectedMsgLen)
        {
            expectedMsgLen = 0;
            if (frameInfo.Payload.Length < 4)
            {
                return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, frameInfo.Payload.Length);
            }

            UInt32 msgLen = BitConverter.ToUInt32(frameInfo.Payload, 0);
            if (msgLen == 0)
            {
                return CommErr.SetErr(Err.Layer2ndLevel_InvalidMsgLen, 0);
            }

            if (msgLen > this.receiveMsgBuffer.Length)
            {
                this.SendAbort(frameInfo.FrameType, 4);
                throw new Exception(string.Format("Runtime wants to send a message of {0} bytes but with GetConfig() Runtime declared to send messages of max {1} bytes", msgLen, this.receiveMsgBuffer.Length));
            }
            expectedMsgLen = msgLen;
            return Err.Ok;
        }

        private FrameInfo FillFrame(Byte[] data, Int32 dataPos, FrameType frameType, Int32 maxPayloadSize, out Int32 dataWritten)
        {
            dataWritten = 0;

            Int32 messageLengthSize = 0;
            // Buffer needed for SingleFrame and LastFrame
            Int32 realBytesToCopy = maxPayloadSize;

            FrameInfo frameInfo = new FrameInfo();
            frameInfo.FrameType = frameType;
            switch (frameType)
            {
                // Set message length
                case FrameType.FirstFrame:
                    messageLengthSize = this.messageLengthSize;
                    realBytesToCopy = (maxPayloadSize - this.messageLengthSize);
                    // Leave the first bytes of the payload for the message length
                    frameInfo = new FrameInfo(frameType, new Byte[maxPayloadSize]);
                    Buffer.BlockCopy(BitConverter.GetBytes((UInt32)data.Length), 0, frameInfo.Payload, 0, this.messageLengthSize);
                    break;
                case FrameType.MiddleFrame:
                    frameInfo = new FrameInfo(frameType, new Byte[maxPayloadSize]);
                    break;
                case FrameType.LastFrame:
                    realBytesToCopy = (data.Length - dataPos);
                    frameInfo = new FrameInfo(frameType, new Byte[realBytesToCopy]);
                    break;
            }

            // Copy data
            Buffer.BlockCopy(data, dataPos, frameInfo.Payload, messageLengthSize, realBytesToCopy);
            dataWritten = realBytesToCopy;
            return frameInfo;
        }

        private Boolean FitsInMessageBuffer(FrameInfo frameInfo, Int32 messageOffset)
        {
            Int32 bytesToCopy = frameInfo.Payload.Length;
            if (frameInfo.FrameType == FrameType.FirstFrame)
            {
                bytesToCopy -= this.messageLengthSize;
            }
            return bytesToCopy >= 0 && messageOffset >= 0 && (Int64)messageOffset + bytesToCopy <= this.receiveMsgBuffer.Length;
        }

        private Int32 StoreFrame(FrameInfo frameInfo, Int32 messageOffset)
        {
            Int32 _messageLengthSize = 0;

            Int32 bytesToCopy = frameInfo.Payload.Length;
            if (frameInfo.FrameType == FrameType.FirstFrame)
            {
                _messageLengthSize = this.messageLengthSize;
                bytesToCopy -= _messageLengthSize;
            }

            Buffer.BlockCopy(frameInfo.Payload, _messageLengthSize, this.receiveMsgBuffer, messageOffset, bytesToCopy);
            messageOffset += bytesToCopy;

            return messageOffset;
        }

        private Err SendContinue(FrameType frameType)
        {
            this.currentSequenceId = this.GetNewSequenceID();

            switch (frameType)
            {
                case FrameType.FirstFrame:
                    frameType = FrameType.ContinueFirstFrame;
                    break;
                case FrameType.MiddleFrame:
                    frameType = FrameType.ContinueMiddleFrame;
                    break;
                case FrameType.LastFrame:
                    frameType = FrameType.ContinueLastFrame;
                    break;
            }

            this.boxSended = this.Box(this.currentSequenceId, frameType, new Byte[0]);

            return channel.Send(this.boxSended, 0, this.boxSended.Length);
        }

        private Err SendAbort(FrameType frameType, Int32 errorCode)
        {
            this.currentSequenceId = this.GetNewSequenceID();
            this.boxSended = this.Box(currentSequenceId, frameType, BitConverter.GetBytes(errorCode));
            return channel.Send(this.boxSended, 0, this.boxSended.Length);
        }

        private Err Receive(byte[] buffer, Int32 offset, ref Int32 count)
        {
            // If not configured, receive without 2nd level (I.e. Get config)
            if (!configured)
            {
                return channel.Receive(buffer, offset, count);
            }

            // Protect from 0 byte receptions
            if (count <= 0)
            {
                count = receivedMsgBytes;
            }

            if (buffer.Length - offset < count)
            {
                return CommErr.SetErr(Err.Layer2ndLevel_ReceiveBufferTooSmall, buffer.Length, count);
            }

            Buffer.BlockCopy(receiveMsgBuffer, 0, buffer, offset, count);
            return Err.Ok;
        }

        private Err Retry(Func<Err> resendFunc, Func<Err> receiveFunc)
        {
            Int32 retriesCounter = specs.DefaultRetries;

            Err ret = receiveFunc.Invoke();

            // Retry if fails
            while (ret != Err.Ok && retriesCounter > 0)
            {
                resendFunc.Invoke();
                ret = receiveFunc.Invoke();
                retriesCounter--;
            }

            return ret;
        }

        protected virtual UInt16 GetPayloadSize(Byte[] data)
        {
            switch (specs.PayloadSizeSize)
            {
                case 1:
                    return data[specs.PayloadSizeOffset];
                case 2:
                default:
                    return BitConverter.ToUInt16(data, specs.PayloadSizeOffset);
            }
        }

        //If received sequence is older return true.
        private Boolean SequenceIdIsOlder(Int32 received)
        {
            if (currentSequenceId == 1 && received == 255)
            {
                return true;
            }
            return received < currentSequenceId;
        }

        private Boolean SequenceIdIsNewer(Int32 received)
        {
            if (currentSequenceId == 255 && received == 1)
            {
                return true;
            }
            return received > currentSequenceId;
        }

        #region Implements ICommChannel
        /// <summary>
        /// The target communication configuration
        /// </summary>
        public CommConfiguration Config
        {
            get { return channel.Config; }
            set { channel.Config = value; }
        }

        /// <summary>
        /// Get the transmission speed in bits per second
        /// </summary>
        public Int32 TransmissionSpeed
        {
            get
            {
                return this.channel.TransmissionSpeed;
            }
        }

        /// <summary>
        /// Property to access the current send timeout
        /// </summary>
        public Int32 SendTimeout
        {
            get
            {
                return this.channel.SendTimeout;
            }
        }

        /// <summary>
        /// Property to access the current receive timeout
        /// </summary>
        public Int32 ReceiveTimeout
        {
            get
            {
                return this.channel.ReceiveTimeout;
            }
        }

        /// <summary>
        /// Set the size of the send buffer
        /// </summary>
        public Int32 SendBufferSize
        {
            get { return channel.SendBufferSize; }
            set { channel.SendBufferSize = value; }
        }

        /// <summary>
        /// Set the size of the receive buffer
        /// </summary>
        public Int32 ReceiveBufferSize
        {
            get { return channel.ReceiveBufferSize; }
            set { channel.ReceiveBufferSize = value; }
        }

        /// <summary>
        /// Get the state of the channel
        /// </summary>
        public Boolean Connected { get { return channel.Connected; } }

        /// <summary>
        /// Get how many bytes are available to read from the channel.
        /// </summary>
        public Int32 Available
        {
            get
            {
                return channel.Available;
            }
        }

        // SendRetries is not used anymore and was moved to 2nd layer.
        public Int32 SendRetries { get { return 0; } }


        /// <summary>
        /// Get the minimum Receive timeout accepted by this implementation.
        /// </summary>
        public int MinReceiveTimeout
        {
            get
            {
                return channel.MinReceiveTimeout;
            }
        }

        public Int32 DevMaxFrameBufferSize { get; set; }

        /// <summary>
        /// Get how many times the connection is retried by the physical channel
        /// </summary>
        public virtual Int32 ConnectionRetryCount
        {
            get
            {
                return channel.ConnectionRetryCount;
            }
        }

        /// <summary>
        /// Open the channel
        /// </summary>
        /// <returns></returns>
        public Err Connect()
        {
            Err ret = this.channel.Connect();
            if (ret == Err.Ok)
            {
                this.ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
            }
            return ret;
        }

        /// <summary>
        /// Close the channel opened by the previous call to the method open
        /// </summary>
        /// <returns></returns>
        public Err Disconnect()
        {
            Err ret = this.channel.Disconnect();
            if (ret == Err.Ok)
            {
                this.ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);
            }
            configured = false;
            return ret;
        }

        /// <summary>
        /// Make sure to stop all communication and remove any trailing date left inside the buffers
        /// </summary>
        public void Reset()
        {
            this.channel.Reset();
            configured = false;
        }

        /// <summary>
        /// Send all data in buffer
        /// </summary>
        /// <param name="buffer">The buffer with the data to send</param>
        /// <returns></returns>
        public Err Send(Byte[] buffer)
        {
            return this.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Send an amount of data contained in the buffer
        /// </summary>
        /// <param name="buffer">The buffer with the data to send</param>
        /// <param name="offset">The position of the first byte to send in the array</param>
        /// <param name="count">the amount of bytes to send</param>
        /// <returns></returns>
        public Err Send(Byte[] buffer, Int32 offset, Int32 count)
        {
            return this.Request(buffer, offset, count);
        }

        /// <summary>
        /// Receives data into the receive buffer
        /// </summary>
        /// <param name="buffer">The Buffer to copy the data to</param>
        /// <param name="count">The amount of bytes to receive</param>
        /// <returns></returns>
        public Err Receive(Byte[] buffer, Int32 count)
        {
            return this.Receive(buffer, 0, count);
        }

        /// <summary>
        /// Receives data into the receive buffer
        /// </summary>
        /// <param name="buffer">The Buffer to copy the data to</param>
        /// <param name="offset">The position in the buffer to start copying the bytes to</param>
        /// <param name="count">The amount of bytes to receive</param>
        /// <returns></returns>
        public Err Receive(Byte[] buffer, Int32 offset, Int32 count)
        {
            return this.Receive(buffer, offset, ref count);
        }

        /// <summary>
        /// Send a Get Configuration message and compare with the local configuration. Use this for sharing specific channel buffer sizes, channel speed defined by the receivers.
        /// </summary>
        /// <param name="extraData">The device custom extra data if have any</param>
        /// <returns></returns>
        public Err GetConfiguration(out Byte[] extraData)
        {
            Err ret = GetConfig();
            extraData = Config.TargetExtraData;
            return ret;
        }

        /// <summary>
        /// Set the maximum timeout while waiting for data in a receiving procedure
        /// </summary>
        /// <param name="timeoutMs"></param>
        public void SetReceiveTimeout(Int32 timeoutMs)
        {
            channel.SetReceiveTimeout(timeoutMs);
        }
        #endregion

        #region Implements ICommChannel2ndLevel
        /// <summary>
        /// To allow CommMaster to read header bytes, before having the config
        /// </summary>
        public ICommChannel BaseChannel { get { return channel; } }

        public int HeaderSize
        {
            get
            {
                return this.specs.HeaderSize;
            }
        }

        public int FooterSize
        {
            get
            {
                return this.specs.FooterSize;
            }
        }

        public Int32 GetReceivedMessageSize()
        {
            return this.receivedMsgBytes;
        }
        #endregion

        /// <summary>
        /// Sets the amount of time the receive operations should wait before throwing a timeout exception in the Receive and ReceiveAnswer methods
        /// </summary>
        /// <param name="exeDelay"></param>
        public void SetExecutionDelay(int exeDelay)
        {
            this.exeDelay = exeDelay;
        }

        /// <summary>
        /// Sets this temporal address in each request instead of the channel.Config.SerialModbusNode.
        /// Used by batch commands to fake different addresses.
        /// Set to -1 to not override it.
        /// </summary>
        public void OverrideAddress(Int32 address)
        {
            this.overrideAddress = address;
        }

        protected override void OnDispose()
        {
            if (channel != null)
            {
                channel.Dispose();
            }
            base.OnDispose();
        }
    }
}
