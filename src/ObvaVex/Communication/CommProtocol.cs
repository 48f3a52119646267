/*
 * Queues protocol commands from caller threads and runs them on one background thread. That thread
 * packs queued commands into a single message, sends it through the channel and splits the reply
 * back into each command's result buffer. Callers insert CommCmd objects into the priority-ordered
 * `commands` list while holding its lock, signal cmdReadyEvent and then block on each command's
 * Executed event. Run drives PrepareMessage, Execute, Transmit and ManageResponse in turn; a
 * command taken into a message is completed by setting Executed, with an error code when no valid
 * reply entry is found for it. Connect must read the target configuration, which sizes all
 * buffers, before the executor thread starts. Stopping or failing the engine completes pending
 * commands with the engine-stopped code.
 */
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Implementation of iec_comm_protocol. It is responsible of asynchronous commands processing and of data 
    /// transmission by mean of iec_comm_channel. 
    /// </summary>
    internal class CommProtocol
    {
        //=====================================================================================================================
        #region Constants
        public const int PROTOCOL_VERSION = 1;                          //First Version
        /// <summary>
        /// The value -1 is Timeout.Infinite for WaitOne, so callers wait on Executed with no time
        /// limit. The per-command timeout reaches the channel instead, through SetExecutionDelay in
        /// Transmit.
        /// </summary>
        public const int COMMAND_EXECUTION_TIMEOUT = -1;                              //Timeout in ms => See CommProtocol.ExecuteCommand
        #endregion

        //=====================================================================================================================
        #region Private data
        private byte[] sendBuffer;
        private byte[] receiveBuffer;
        /// <summary>
        /// The message buffers are sized crosswise in GetConfiguration: sendMessageBuffer gets the
        /// target's maximum receive size and receiveMessageBuffer the target's maximum send size.
        /// All four buffers stay null until a configuration has been read.
        /// </summary>
        private byte[] sendMessageBuffer;
        private byte[] receiveMessageBuffer;

        /// <summary>
        /// Pending commands in priority order, shared by caller threads and the executor thread.
        /// Every insert, removal and walk over the list happens under lock on this object.
        /// </summary>
        LinkedList<CommCmd> commands = new LinkedList<CommCmd>();
        /// <summary>
        /// One-shot address override, where -1 means none. ExecuteCommand copies it into the next
        /// command it builds and then resets it.
        /// </summary>
        int overrideAddress = -1;
        /// <summary>
        /// Number of bytes filled in sendMessageBuffer. The second field starts as the reply length
        /// expected from the packed commands, and Transmit then overwrites it with the length
        /// actually requested from the channel.
        /// </summary>
        int sendMessageSize;
        int receiveMessageSize;
        /// <summary>
        /// Wakes the executor thread when it sleeps on an empty queue. It is set on every insert,
        /// on stop and by ExectuteSafeAction.
        /// </summary>
        AutoResetEvent cmdReadyEvent;
        private ICommChannel Channel { get; set; }
        bool isConnected = false;
        internal OnDisconnect OnDisconnect;
        /// <summary>
        /// Handshake pair for ExectuteSafeAction: the caller creates the start event and waits on
        /// it, and Run creates the end event and waits on that one.
        /// </summary>
        private ManualResetEvent startSafeActionEvent;
        private ManualResetEvent endSafeActionEvent;
        #endregion

        //=====================================================================================================================
        #region Private constants

        //-----------------------------------------------------------------------------------------------------------------
        //Communication protocol Internal Error Code
        private const int PROTO_ERR_TARGET_IS_NOT_SUPPORTED        = 0x1000;
        private const int PROTO_ERR_TARGET_BUFFER_OVERFLOW         = 0x5000;
        private const int PROTO_ERR_CMD_RECEIVED_TOO_MUCH_DATA     = 0x10000;
        private const int PROTO_ERR_CMD_RECEIVED_UNEXPECTED_DATA   = 0x10001;
        private const int PROTO_ERR_CMD_RECEIVED_HEADER_MISSING    = 0x10002;
        private const int PROTO_ERR_CMD_RECEIVED_ID_INVALID        = 0x10003;
        private const int PROTO_ERR_CMD_RESPONSE_NOT_RECEIVED      = 0x15000;
        private const int PROTO_ERR_ENGINE_STOPPED                 = 0x20000;
        //-----------------------------------------------------------------------------------------------------------------
         
        const int MaxTimeoutForEndExecutingCommands = 4000;
        #endregion //Private constants

        //=====================================================================================================================
        #region Public Properties
        internal int TargetVersion { get; private set; }

        /// <summary>
        /// These sizes read buffer lengths, so they are only valid after a successful
        /// GetConfiguration; before that the buffers are null.
        /// </summary>
        internal int TargetSendBufferSize { get { return sendBuffer.Length; } }
        internal int TargetReceiveBufferSize { get { return receiveBuffer.Length; } }

        internal int MaxSendMessageSize { get { return sendMessageBuffer.Length; } }
        internal int MaxReceiveMessageSize { get { return receiveMessageBuffer.Length; } }

        /// <summary>
        /// The 6 bytes of overhead are the 2-byte command count, the 2-byte command id and the
        /// 2-byte length. The result is capped at 0xffff because the length field is a UInt16.
        /// Examples: a 300-byte buffer gives 294, a 70000-byte buffer gives 65535, and anything
        /// under 6 gives 0.
        /// </summary>
        internal int MaxSendCommandDataSize
        {
            get
            {
                if (MaxSendMessageSize - 6 >= 0)
                    return Math.Min(MaxSendMessageSize - 6, 0xffff);
                return 0;
            }
        }
        internal int MaxReceiveCommandDataSize
        {
            get
            {
                if (MaxReceiveMessageSize - 6 >= 0)
                    return Math.Min(MaxReceiveMessageSize - 6, 0xffff);
                return 0;
            }
        }


        internal bool Connected { get { return isConnected; } }

        /// <summary>
        /// Execute sets this flag when Transmit fails. While it is true, Run leaves queued commands
        /// unsent. Connect clears it.
        /// </summary>
        public bool CommunicationProtocolTimeOut { get; set; } = false;

        /// <summary>
        /// Mirrors keepRunning, which is cleared by StopExecutorThread, by a Shutdown reply and by
        /// an exception in the executor thread.
        /// </summary>
        public bool IsRunning { get { return keepRunning;  } }

        public int DevMaxFrameBufferSize
        {
            get { if (Channel == null)  return 0; else return Channel.DevMaxFrameBufferSize; }
            set { if (Channel != null) Channel.DevMaxFrameBufferSize = value; }
        }

        /// <summary>
        /// Raised once per Transmit call with the final result, after all retries.
        /// </summary>
        public event EventHandler<Err> OnTransmission;
        public CommMasterTypes.ExtraData TargetExtraData { get { return targetExtraData; } }
        #endregion //Public Properties
        //=====================================================================================================================
        #region Constructor

        internal CommProtocol(ICommChannel channel)
         {
            // Buffers are left null here because their sizes come from the target only during
            // Connect.
            Channel = channel;
            receiveBuffer = sendBuffer = null;
            receiveMessageBuffer = sendMessageBuffer = null;
            sendMessageSize = receiveMessageSize = 0;

            cmdReadyEvent = new AutoResetEvent(false);
            //Protocol's initialization

            //No Initialization now. In connection new Target version and configuration will be known
        }
        #endregion

        //=====================================================================================================================
        #region Public methods

        internal Err Connect(OnDisconnect onDisconnect)
        {
            Err err = Err.Ok;
            this.OnDisconnect = onDisconnect;
            // Clearing the flag lets Run resume sending after an earlier transmission failure.
            CommunicationProtocolTimeOut = false;
            // Only when the channel is down are the old executor thread stopped and its pending
            // commands failed first. The wait is estimated from the queue length. An already
            // connected channel skips straight to reading the configuration.
            if (!Channel.Connected)
            {
                //Wait for a maximum time for running commands to finish
                EndExecutingCommands(ExtimatedTimeToEmptyCommQueue());

                err = Channel.Connect();
                if (err == Err.Ok)
                    isConnected = true;
                else
                {
                    return err;
                }
            }
            else
                isConnected = true;

            //Get device configuration: version, buffer length, extra data
            int retry = 0;
            // The post-increment allows ConnectionRetryCount + 1 attempts. Example: with a count
            // of 2 the checks see 0, 1 and 2, so GetConfiguration runs three times.
            do
            {
                err = GetConfiguration();
                if (err == Err.Ok)
                    break;

            } while (retry++ < Channel.ConnectionRetryCount);

            // The executor thread starts only after the configuration was read. On failure, the
            // OnDisconnect callback is handed on through DisconnectProto.
            if (err == Err.Ok)
                StartExecutorThread();
            else
                DisconnectProto();

            return err;
        }

        /// <summary>
        /// The executor thread gets up to MaxTimeoutForEndExecutingCommands ms to stop, and pending
        /// commands are failed before the channel is closed. isConnected is cleared only when the
        /// channel reports Ok.
        /// </summary>
        internal Err Disconnect()
        {
            //Ask for a maximum time of <MaxTimeoutForEndExecutingCommands> if protocol takes more, the execution of commands will be aborted
            EndExecutingCommands(MaxTimeoutForEndExecutingCommands);
            Err err = Channel.Disconnect();
            if (err == Err.Ok)
                isConnected = false;
            return err;
        }

        /// <summary>
        /// Does not touch the channel. It only passes the stored OnDisconnect callback to
        /// TaskUtils.DoAction, and it returns Ok in every case.
        /// </summary>
        private Err DisconnectProto()
        {
            TaskUtils.DoAction(() =>
            {
                OnDisconnect?.Invoke();
            }, "DisconnectProto");
            return Err.Ok;
        }

        /// <summary>
        /// ExecuteCommand calls this with the default 0, so data length is checked against the
        /// whole message buffer. PrepareMessage repeats the check with the header bytes included.
        /// </summary>
        internal int GetMaxSendSize(int subtractExtra = 0)
        {
            return MaxSendMessageSize - subtractExtra;
        }
        internal int GetMaxReceiveSize(int subtractExtra = 0)
        {
            return MaxReceiveMessageSize - subtractExtra;
        }

        /// <summary>
        /// Allows one send timeout plus one receive timeout per queued command. Example: 500 ms +
        /// 1000 ms with 3 queued commands gives 4500 ms. An empty queue gives 0, which
        /// StopExecutorThread raises to 200 ms.
        /// </summary>
        public int ExtimatedTimeToEmptyCommQueue()
        {
            return (Channel.SendTimeout + Channel.ReceiveTimeout) * commands.Count;
        }
        /// <summary>
        /// Parks the executor thread between messages so the action runs while nothing is in
        /// flight. cmdReadyEvent wakes Run if it sleeps on an empty queue. Run sets the start event
        /// at the top of its loop and then blocks on endSafeActionEvent until the finally block
        /// releases it, even if the action throws. Only Run sets the start event, so this needs the
        /// executor thread running.
        /// </summary>
        public void ExectuteSafeAction(Action action)
        {
            startSafeActionEvent = new ManualResetEvent(false);
            cmdReadyEvent.Set();
            startSafeActionEvent.WaitOne();
            try
            {
                if (action != null)
                    action.Invoke();
            }
            finally
            {
                // The start event is cleared before the end event is set, so that the next pass of
                // Run's loop does not enter the handshake again.
                startSafeActionEvent = null;
                endSafeActionEvent.Set();
            }
        }
        #endregion //Public methods
        //=====================================================================================================================
        #region Private methods
        bool EndExecutingCommands(int waitThreadForMs)
        {
            //- If the execution thread is still active then we cannot proceed to remove the commandw (otherwise a crash would occur)
            bool wasThreadTerminated = StopExecutorThread(waitThreadForMs);
            // A thread that did not stop in time is only traced; the queue is still drained below.
            if (!wasThreadTerminated)
            {
                // Communication Engine stop not complete, not stopped in time */
                CommTrace.Trace(this, "Protocol not stopped in time msec:{0}", waitThreadForMs.ToString());
            }

            //- We deregister all the commands still pending (so that those who are waiting get out of their waiting state)
            if (commands != null)
            {
                // Each pending command is completed with zero result size and the engine-stopped
                // code. A waiting ExecuteCommand then returns Protocol_ExeCmdError carrying that
                // code. The list is cleared afterwards.
                lock (commands)
                {
                    foreach (var c in commands)
                    {
                        c.ResultSize = 0;
                        c.Error = PROTO_ERR_ENGINE_STOPPED;
                        c.Executed.Set();

                        CommTrace.Trace(this, "Command execution Terminated Cmd:{0} Error:{1}", c.Id.ToString(), c.Error.ToString());
                    }
                    commands.Clear();
                }
            }

            //Return indicating whether the thread was normally terminated or just dropped
            return wasThreadTerminated;
        }

        /// <summary>
        /// Buffers are reallocated on every successful read, so each Connect picks up the target's
        /// current sizes. On a version mismatch the buffers are already replaced but the extra data
        /// is not decoded.
        /// </summary>
        private Err GetConfiguration()
        {
            byte[] extraData;
            Err err = Channel.GetConfiguration(out extraData);
            if (err == Err.Ok)
            {
                CommConfiguration conf = Channel.Config;
                TargetVersion = conf.TargetVersion;
                receiveBuffer = new byte[conf.TargetFrameSize];
                sendBuffer = new byte[conf.TargetFrameSize];
                sendMessageBuffer = new byte[conf.TargetMaxReceiveMessageSize];
                sendMessageSize = 0;
                receiveMessageBuffer = new byte[conf.TargetMaxSendMessageSize];
                receiveMessageSize = 0;
                if (TargetVersion != PROTOCOL_VERSION)
                {
                    return CommErr.SetErr(Err.Protocol_VersionError, TargetVersion.ToString(), PROTOCOL_VERSION);
                }
                targetExtraData = DecodeTargetExtraData(extraData);
            }
            return err;
        }
        /// <summary>
        /// Only byte 0 is used, read as flags; any further bytes are ignored. An empty array
        /// returns the ExtraData as constructed.
        /// </summary>
        private CommMasterTypes.ExtraData DecodeTargetExtraData(byte[] extraData)
        {
            CommMasterTypes.ExtraData ret = new CommMasterTypes.ExtraData();
            for(int x=0;x< extraData.Length; x++)
            {
                if(x==0)
                {
                    CommMasterTypes.ExtraDataFlags flags = (CommMasterTypes.ExtraDataFlags)extraData[0];
                    ret.ForceModbusEncapsulation = flags.HasFlag(CommMasterTypes.ExtraDataFlags.ExtraDataForceModbusEncapsulationFlag);
                    ret.ForceFramesEncapsulation = flags.HasFlag(CommMasterTypes.ExtraDataFlags.ExtraDataForceFramesEncapsulationFlag);
                }
            }
            return ret;
        }
        private CommMasterTypes.ExtraData targetExtraData;

        /// <summary>
        /// Maps the internal protocol codes to resource texts. Any other code, including error
        /// codes supplied by the target, maps to an empty string.
        /// </summary>
        private string GetProtoErrorDescription(int errorCode)
        {
            switch (errorCode)
            {
                case PROTO_ERR_TARGET_IS_NOT_SUPPORTED: return Resources.Resources.ErrProto_TargetNotSupported;
                case PROTO_ERR_TARGET_BUFFER_OVERFLOW: return Resources.Resources.ErrProto_TargetBufferOverflow;
                case PROTO_ERR_CMD_RECEIVED_TOO_MUCH_DATA: return Resources.Resources.ErrProto_RecvTooMuchData;
                case PROTO_ERR_CMD_RECEIVED_UNEXPECTED_DATA: return Resources.Resources.ErrProto_RecvUnexpectedData;
                case PROTO_ERR_CMD_RECEIVED_HEADER_MISSING: return Resources.Resources.ErrProto_RecvHeaderMissing;
                case PROTO_ERR_CMD_RECEIVED_ID_INVALID: return Resources.Resources.ErrProto_RecvInvalidCmdId;
                case PROTO_ERR_CMD_RESPONSE_NOT_RECEIVED: return Resources.Resources.ErrProto_NoResponseToCmd;
                case PROTO_ERR_ENGINE_STOPPED: return Resources.Resources.ErrProto_EngineStopped;
                default: return "";
            };
        }
        #endregion
        //=====================================================================================================================
        #region Command Execution
        internal Err ExecuteCommand(Commands id   ,
                                    byte[] data   ,
                                    bool CompactCmd,
                                    byte[] result ,                                    
                                    ref int resultSize,
                                    int timeout)
        {
            // Rejects the command up front when the executor thread is not running, because
            // nothing would ever set Executed.
            if (!IsRunning)
            {
                CommTrace.Trace(this, "Cannot manage command because engine is not running Cmd:{0}", id.ToString());
                return CommErr.SetErr(Err.Protocol_EngineNotRunning, id.ToString());
            }
            if (data != null && data.Length > GetMaxSendSize())
                return Err.Protocol_ExceededSendingMaxDataLength;
            // resultSize is the reply size the caller expects, and PrepareMessage reserves that
            // many bytes in the reply.
            if (resultSize > GetMaxReceiveSize())
                return Err.Protocol_ExceededReceivingMaxDataLength;

            // With the compact flag, this command may share a message with adjacent compact
            // commands that have the same timeout and address.
            CommCmd cmd = new CommCmd(id, data, result, resultSize, CommCmdPriority.Normal, CompactCmd, timeout);
            if (overrideAddress >= 0)
            {
                cmd.OverrideAddress = overrideAddress;
                overrideAddress = -1;
            }
            bool inQueue;
            // The lock is needed because the executor thread removes commands from the same list
            // in PrepareMessage.
            lock (commands)
            {
                inQueue = InsertCommandOrdered(cmd);
            }
            // IsRunning is checked again because the engine may have stopped between the first
            // check and the insert.
            if (!inQueue || !IsRunning)
                return CommErr.SetErr(Err.Protocol_EngineNotRunning, id.ToString());
            else
            {
                if (!cmd.Executed.WaitOne(COMMAND_EXECUTION_TIMEOUT))
                {
                    // Command execution Timeout */
                    CommTrace.Trace(this, "Command execution Timeout Cmd:{0} Timeout:{1}", cmd.Id.ToString(), timeout.ToString());
                    return CommErr.SetErr(Err.Protocol_ExeCmdTimeout, new object[] { id, timeout });
                }

                // On return, resultSize holds the number of bytes actually copied into result,
                // which can be smaller than requested.
                resultSize = cmd.ResultSize;
                // Error 0 means success. Any other value is either one of the PROTO_ERR codes or
                // an error code sent by the target in the reply.
                if (cmd.Error == 0)
                {
                    return Err.Ok;
                }
                else
                {
                    // Command execution Error */
                    CommTrace.Trace(this, "Command execution Error Cmd:{0} Error:{1}", cmd.Id.ToString(), cmd.Error.ToString());
                    return CommErr.SetErr(Err.Protocol_ExeCmdError, new object[] { id, cmd.Error, GetProtoErrorDescription(cmd.Error) });
                }
            }
        }
        /// <summary>
        /// The caller must hold the lock on commands. The command goes before the first node with a
        /// strictly lower priority, so equal priorities stay in arrival order. Example: priorities
        /// [2,1,1] plus a new 1 gives [2,1,1,1]; a new 2 gives [2,2,1,1]. Returns false only when
        /// the engine is not running.
        /// </summary>
        bool InsertCommandOrdered(CommCmd cmd)
        {
            if (IsRunning)
            {
                cmd.Executing = true;
                if (commands.Count > 0)
                {
                    for (LinkedListNode<CommCmd> node = commands.First; node != null; node = node.Next)
                    {
                        if (cmd._priority > node.Value._priority)
                        {
                            if (IsRunning)
                            {
                                commands.AddBefore(node, cmd);
                                cmdReadyEvent.Set();
                                return true;
                            }
                        }
                    }
                }
                if (IsRunning)
                {
                    commands.AddLast(cmd);
                    cmdReadyEvent.Set();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// All commands are inserted under one lock, and insertion stops at the first one refused.
        /// Only then does the caller wait on them in array order. The result is returned as an
        /// error description string rather than an Err value.
        /// </summary>
        internal string ExecuteCommands(CommCmd[] cmds)
        {
            if (!Connected)
                return CommErr.GetErrDescr(Err.Master_NotConnected);

            if (cmds == null || cmds.Length == 0)
                return CommErr.GetErrDescr(Err.Ok);

            bool allCommandsInExecution = true;
            lock (commands)
            {
                foreach (var c in cmds)
                {
                    allCommandsInExecution &= InsertCommandOrdered(c);
                    if (!allCommandsInExecution)
                        break;
                }
            }
            if (!allCommandsInExecution || !IsRunning)
                return CommErr.GetErrDescr(Err.Protocol_EngineNotRunning);

            Err err = Err.Ok;

            // Each failure overwrites err, so the returned description reports the last failing
            // command in the array.
            foreach (var cmd in cmds)
            {
                if (cmd.Executed.WaitOne(COMMAND_EXECUTION_TIMEOUT))
                {
                    if (cmd.Error != 0)
                    {
                        // Command execution Error */
                        CommTrace.Trace(this, "Command execution Error Cmd:{0} Error:{1}", cmd.Id.ToString(), cmd.Error.ToString());
                        err = CommErr.SetErr(Err.Master_ExeCmdError, cmd.Error, cmd.Id);
                    }
                }
                else
                { 
                    err = CommErr.SetErr(Err.Master_ExeCmdTimeout, cmd.Id);
                    CommTrace.Trace(this, "Command execution Timeout Cmd:{0}", cmd.Id.ToString());
                }
            }
            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// Only ExecuteCommand consumes this value, and only for the single command it builds next.
        /// </summary>
        public void OverrideAddress(int address)
        {
            overrideAddress = address;
        }
        #endregion

        //=====================================================================================================================
        #region Protocol thread management
        bool keepRunning;

        void Run()
        {
            // Holds the commands packed into the current message. It is declared outside the try
            // block so the catch can fail them.
            List<CommCmd> cmdExecuting = new List<CommCmd>();
            try
            {
                while (keepRunning)
                {
                    // The safe-action handshake runs only here, between messages, never while a
                    // transmission is in progress.
                    if (startSafeActionEvent != null)
                    {
                        //Try to preempt the communication from another thread
                        endSafeActionEvent = new ManualResetEvent(false);
                        startSafeActionEvent.Set();
                        endSafeActionEvent.WaitOne();
                        endSafeActionEvent = null;
                    }

                    if (commands.Count == 0)
                        cmdReadyEvent.WaitOne();
                    // While CommunicationProtocolTimeOut is set, queued commands stay in the list
                    // until Connect clears the flag or the loop stops.
                    if (commands.Count > 0)
                        if (!CommunicationProtocolTimeOut)
                            {
                            PrepareMessage(cmdExecuting);
                            Execute(cmdExecuting);
                        }
                }

                /* Commands still in the queue must be completed with error */
                TaskUtils.Delay(50);    //give to receiver for outpending calls
                // Commands still queued when the loop ends are completed with the engine-stopped
                // code. They are not removed here; EndExecutingCommands clears the list.
                lock (commands)
                {
                    foreach (var c in commands)
                    {
                        c.Error = PROTO_ERR_ENGINE_STOPPED;
                        c.Executed.Set();
                        c.Executing = false;

                        string descr = $"CommProtocol. Command {c.Id.ToString()} was in queue but engine has been stopped before executed -> Command is set completed with error 0x{PROTO_ERR_ENGINE_STOPPED:x}";
                        CommTrace.Trace(this, descr);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception fails both the in-flight commands and the queued ones with the
                // unexpected-data code, so no caller stays blocked. It then clears the queue and
                // stops the engine.
                for (int x=0; x< cmdExecuting.Count; x++)
                {
                    CommCmd c = cmdExecuting[x];
                    c.Executed.Set();
                    c.Error = PROTO_ERR_CMD_RECEIVED_UNEXPECTED_DATA;
                    c.ResultSize = 0;
                }
                lock (commands)
                {
                    foreach (var c in commands)
                    {
                        c.Executed.Set();
                        c.Error = PROTO_ERR_CMD_RECEIVED_UNEXPECTED_DATA;
                        c.ResultSize = 0;
                    }
                    commands.Clear();
                }
                cmdExecuting.Clear();
                // With the flag cleared, IsRunning is false, so new commands are rejected until
                // Connect starts a new thread.
                keepRunning = false; //Stop Protocol
                string msg = "Command executor thread has generated an exception. It will be closed without crash but protocol will not be operative until a reconnection.";
                CommException.Manage(this, exc, false, msg);
                CommTrace.Trace(this, $"CommProtocol _executorThread terminated with error ({exc.Message}).");
            }
        }

        /// <summary>
        /// The first two bytes carry the command count in BitConverter byte order. The first
        /// command's timeout and address serve the whole message because PrepareMessage groups only
        /// commands that share both.
        /// </summary>
        void Execute(List<CommCmd> cmdExecuting)
        {
            if (cmdExecuting.Count > 0)
            {
                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)cmdExecuting.Count), 0, sendMessageBuffer, 0, 2);

                Err err = Transmit(cmdExecuting[0].TimeoutMs, cmdExecuting[0].OverrideAddress);
                if (err == Err.Ok)
                    CommunicationProtocolTimeOut = false;
                else
                    CommunicationProtocolTimeOut = true;

                if (err == Err.Ok)
                {
                    // The reply must echo the command count. If it does not, nothing is parsed and
                    // every command falls through to the not-received loop below.
                    if (receiveMessageBuffer[0] != sendMessageBuffer[0] ||
                        receiveMessageBuffer[1] != sendMessageBuffer[1])
                    {
                        String descr = $"CommProtocol. Received different number of commands than expected Req:{cmdExecuting.Count.ToString()} Res:{System.BitConverter.ToUInt16(receiveMessageBuffer, 0).ToString()}";
                        CommTrace.Trace(this, descr);
                    }
                    else
                    {
                        ManageResponse(cmdExecuting);
                    }
                }
                else
                {
                    //Immediatly Disconnect
                    DisconnectProto();
                }

                // Commands that ManageResponse did not complete, after a failed transmit, a count
                // mismatch or an early return, are marked response-not-received here.
                foreach (var cmd in cmdExecuting)
                {
                    if (cmd.Executing)
                    {
                        cmd.Error = PROTO_ERR_CMD_RESPONSE_NOT_RECEIVED;
                        cmd.Executed.Set();
                        cmd.Executing = false;

                        string descr = $"CommProtocol. Command {cmd.Id.ToString()} answer not received or corrupted (normal behavior when device connection is lost) -> Command is set completed with error 0x{PROTO_ERR_CMD_RESPONSE_NOT_RECEIVED:x}";
                        CommTrace.Trace(this, descr);
                    }
                }
                // The list is emptied so that the next PrepareMessage starts from no commands.
                cmdExecuting.Clear();
            }
        }

        /// <summary>
        /// After the 2-byte count, each reply entry is a 2-byte code and a 2-byte size, followed by
        /// size data bytes when the code equals the command id. Entries are matched to cmdExecuting
        /// by position, and parsing stops at receiveMessageSize.
        /// </summary>
        private void ManageResponse(List < CommCmd > cmdExecuting)
        {
            CommCmd cmd;
            short cmdCode;
            ushort responseSize;
            int index = 0;
            int pos = 2;
            while (pos < receiveMessageSize)
            {
                // An entry beyond the last sent command ends parsing; the remaining bytes are only
                // traced.
                if (index >= cmdExecuting.Count)
                {
                    string descr1 = $"CommProtocol. Trying to execute an unrequested command (previously executed commands were : {String.Join(",", cmdExecuting.Select(c => c.Id.ToString()))})";
                    CommTrace.Trace(this, descr1);
                    return;
                }
                cmd = cmdExecuting[index];

                // Fewer than 4 bytes left means this command's header is missing. Later commands
                // are left to Execute, which marks them not received.
                if (receiveMessageSize < pos + 4)
                {
                    /* Response of command header missing (less than 4 bytes) */
                    cmd.Error = PROTO_ERR_CMD_RECEIVED_HEADER_MISSING;
                    string descr2 = $"CommProtocol. Command header missing (less than 4 bytes) Cmd:{cmd.Id.ToString()} Error:{cmd.Error.ToString()}";
                    CommTrace.Trace(this, descr2);
                    cmd.Executed.Set();
                    cmd.Executing = false;
                    return;
                }

                /* Get the response from the buffer */
                cmdCode = BitConverter.ToInt16(receiveMessageBuffer, pos); pos += 2;
                responseSize = BitConverter.ToUInt16(receiveMessageBuffer, pos); pos += 2;
                // A code that matches the id only after dropping bit 15 marks an error reply. Its
                // size field then holds the target's error code, and no data follows, so pos is
                // not advanced. Example: id 0x0012 with code 0x8012 sets Error to the size value.
                if (cmdCode != (int)cmd.Id)
                {
                    if ((cmdCode & 0x7fff) == (int)cmd.Id)
                    {
                        // This command returned an error 
                        cmd.Error = responseSize;
                    }
                    else
                    {
                        // Command execution invalid response
                        cmd.Error = PROTO_ERR_CMD_RECEIVED_ID_INVALID;
                        String descr = $"CommProtocol. Command execution invalid response Cmd:{cmd.Id.ToString()} Error:{cmd.Error.ToString("X")}";
                        CommTrace.Trace(this, descr);
                        cmd.Executed.Set();
                        cmd.Executing = false;
                        return;
                    }
                }
                else
                {
                    // With no result buffer, any returned data counts as unexpected, though
                    // ResultSize still records the size.
                    if (cmd.Result == null)
                    {
                        cmd.ResultSize = responseSize;
                        if (responseSize > 0)
                        {
                            cmd.Error = PROTO_ERR_CMD_RECEIVED_UNEXPECTED_DATA;
                            String descr = $"CommProtocol. Command received unexpected data Error Cmd:{cmd.Id.ToString()} Error:{cmd.Error.ToString()}";
                            CommTrace.Trace(this, descr);
                        }
                    }
                    else if (responseSize > cmd.Result.Length)
                    {
                        // Data is truncated to the caller's buffer and the command is flagged
                        // too-much-data.
                        Buffer.BlockCopy(receiveMessageBuffer, pos, cmd.Result, 0, cmd.Result.Length);
                        cmd.ResultSize = cmd.Result.Length;
                        cmd.Error = PROTO_ERR_CMD_RECEIVED_TOO_MUCH_DATA;
                        String descr = $"CommProtocol. Command received too much data Error Cmd:{cmd.Id.ToString()} Error:{cmd.Error.ToString()}";
                        CommTrace.Trace(this, descr);
                    }
                    else
                    {
                        Buffer.BlockCopy(receiveMessageBuffer, pos, cmd.Result, 0, responseSize);
                        cmd.ResultSize = responseSize;
                    }

                    // pos always advances by the declared size, even after truncation, so the next
                    // header is found. Example: data starting at 6 with size 10 puts the next
                    // header at 16.
                    pos += responseSize;
                }
                cmd.Executed.Set();
                cmd.Executing = false;

                // A Shutdown reply stops the executor after this command. Later commands in the
                // message stay Executing and are completed by Execute as not received.
                if (cmd.Id == Commands.Shutdown)
                {
                    keepRunning = false;
                    return;
                }
                index++;
            }
        }

        /// <summary>
        /// Takes commands from the head of the queue while they fit; both sizes start at 2 for the
        /// count field. Each command adds 4 header bytes plus its data to the send size, and 4 plus
        /// ResultSize to the expected reply. Example: MaxSendMessageSize 64 and data of 20 then 40
        /// bytes. The first command gives 2+4+20=26, but the second would need 26+4+40=70, so it
        /// stays queued.
        /// </summary>
        private void PrepareMessage(List<CommCmd> cmdExecuting)
        {
            lock (commands)
            {
                sendMessageSize = 2;
                receiveMessageSize = 2;
                LinkedListNode<CommCmd> first;
                CommCmd cmd;

                while ((first = commands.First) != null)
                {
                    cmd = first.Value;
                    // With zero-size message buffers, every queued command is failed with the
                    // not-supported code.
                    if ((MaxSendMessageSize == 0) || (MaxReceiveMessageSize == 0))
                    {
                        cmd.Error = PROTO_ERR_TARGET_IS_NOT_SUPPORTED;
                        cmd.Executed.Set();
                        commands.RemoveFirst();
                        CommTrace.Trace(this, "Command unable to send Cmd:{0} Error:{1}", cmd.Id.ToString(), cmd.Error.ToString());
                        continue;
                    }
                    else
                    {
                        bool cmdError = false;

                        /* mod 20141028 must perform check also with receive buffer which could be smaller */
                        if (cmd.Data != null && sendMessageSize + 2 + 2 + cmd.Data.Length > MaxSendMessageSize)
                        {
                            cmdError = true;
                        }
                        else if (cmd.Result != null && cmd.ResultSize > 0 &&
                                 receiveMessageSize + 2 + 2 + cmd.ResultSize > MaxReceiveMessageSize)
                        {
                            cmdError = true;
                        }

                        // An oversize command that would start a message is failed and removed,
                        // and packing continues with the next one. If it would join a message that
                        // already has commands, it stays queued for the next round.
                        if (cmdError)
                        {
                            /* mod 20120602 if at least one command has already been added do not return with error */
                            if (cmdExecuting.Count > 0)
                                break;

                            cmd.Error = PROTO_ERR_TARGET_BUFFER_OVERFLOW;
                            cmd.Executed.Set();
                            commands.RemoveFirst();

                            CommTrace.Trace(this, "Target receive or send buffer cannot hold this message ToSend:{0} TargetReceive:{1}" +
                                " ToReceive:{2} TargetSend:{3}", (sendMessageSize + 4 + (cmd.Data?.Length ?? 0)).ToString(), 
                                MaxSendMessageSize.ToString(), (receiveMessageSize + 4 + cmd.ResultSize).ToString(), MaxReceiveMessageSize.ToString());
                        }
                        else
                        {
                            /* mod 20120604 if compact command enabled check that we are executing compact commands */
                            if (cmdExecuting.Count > 0)
                            {
                                CommCmd lastCmd = cmdExecuting.Last();
                                // Commands join a message only if both they and the previous
                                // command are compact, have non-negative result sizes and share a
                                // timeout and address. A non-compact command therefore always
                                // travels alone.
                                if (cmd.CompactCmd && lastCmd.CompactCmd &&
                                    cmd.ResultSize >= 0 && lastCmd.ResultSize >= 0 &&
                                    lastCmd.TimeoutMs == cmd.TimeoutMs &&
                                    lastCmd.OverrideAddress == cmd.OverrideAddress)
                                {
                                    //Ok this command fit
                                }
                                else
                                    break;
                            }

                            // Each entry is written as a 2-byte id and a 2-byte length followed by
                            // the data. Null or empty data writes a zero length and no data bytes.
                            Array.Copy(BitConverter.GetBytes((UInt16)cmd.Id), 0, sendMessageBuffer, sendMessageSize, 2);
                            sendMessageSize += 2;
                            if (cmd.Data != null && cmd.Data.Length > 0)
                            {
                                Buffer.BlockCopy(BitConverter.GetBytes((UInt16)cmd.Data.Length), 0, sendMessageBuffer, sendMessageSize, 2);
                                sendMessageSize += 2;
                                Buffer.BlockCopy(cmd.Data, 0, sendMessageBuffer, sendMessageSize, cmd.Data.Length);
                                sendMessageSize += cmd.Data.Length;
                            }
                            else
                            {
                                sendMessageBuffer[sendMessageSize++] = 0;
                                sendMessageBuffer[sendMessageSize++] = 0;
                            }
                            // A negative ResultSize reserves only the 4 header bytes in the
                            // expected reply.
                            receiveMessageSize += 4;
                            if (cmd.ResultSize > 0)
                                receiveMessageSize += cmd.ResultSize;
                            cmdExecuting.Add(cmd);
                            commands.RemoveFirst();
                        }
                    }
                }
                // Commands left behind gain one priority step per message, so fresh commands of
                // their former priority are inserted after them. Example: a Normal command that
                // waits through three rounds sits ahead of any new Normal command.
                if (commands.Count > 0)
                {
                    foreach (CommCmd queuedCmd in commands)
                        queuedCmd._priority++;
                }
            }
        }

        Thread protoThread;
        /// <summary>
        /// A dead thread reference is dropped so that a new thread can start. A live thread is left
        /// running. keepRunning is set before Start so that Run's loop does not exit at once.
        /// </summary>
        void StartExecutorThread()
        {
            if (protoThread != null && !protoThread.IsAlive)
                protoThread = null;
            if (protoThread == null)
            {
                keepRunning = true;
                protoThread = new Thread(Run);
                protoThread.Name = "CommProtocol.Run Thread";
                protoThread.IsBackground = true;
                protoThread.Start();
            }
        }
        /// <summary>
        /// Waits at least 200 ms. Setting cmdReadyEvent wakes a thread sleeping on an empty queue
        /// so it sees the cleared flag. A thread in the middle of a transmission finishes that
        /// first. Returns the Join result, or true when there is no live thread.
        /// </summary>
        bool StopExecutorThread(int millisecondsTimeout)
        {
            if (millisecondsTimeout < 200)
                millisecondsTimeout = 200;

            if (protoThread != null && !protoThread.IsAlive)
            {
                protoThread = null;
                return true;
            }

            if (protoThread == null)
                return true;

            keepRunning = false;
            cmdReadyEvent.Set();
            return protoThread.Join(millisecondsTimeout);
        }
        #endregion

        //=====================================================================================================================
        #region Transmission methods
        /// <summary>
        /// Send the current buffer (see PrepareMessage) and receive the response
        /// </summary>
        /// <returns>
        ///   Err.Ok on success, otherwise the transmission error
        /// </returns>
        private Err Transmit(int timeoutMs, int overrideAddress)
        {
            // The count runs down from SendRetries with at least one attempt. Example: SendRetries
            // 3 gives attempts with retry at 3, 2 and 1, so three sends in total. A value of 0 or
            // 1 gives one send.
            int retry = Channel.SendRetries;
            Err err;
            do
            {
                // A second-level channel gets the command timeout and the address override again
                // before every send.
                ICommChannel2ndLevel channel2 = Channel as ICommChannel2ndLevel;
                if (channel2 != null) channel2.SetExecutionDelay(timeoutMs);
                channel2?.OverrideAddress(overrideAddress);
                err = Channel.Send(sendMessageBuffer, 0, sendMessageSize);
                if (err == Err.Ok)
                {
                    if (channel2 != null)
                    {
                        // The reply length comes from the second-level channel when it reports
                        // one; 0 falls back to the whole receive buffer. This replaces the length
                        // PrepareMessage computed, and ManageResponse parses up to it.
                        receiveMessageSize = channel2.GetReceivedMessageSize();
                        if (receiveMessageSize == 0) receiveMessageSize = MaxReceiveMessageSize;
                    }
                    else
                    {
                        receiveMessageSize = MaxReceiveMessageSize;
                    }
                    err = Channel.Receive(receiveMessageBuffer, 0, receiveMessageSize);
                }
                // Traced only on retries, with the number of retries made so far.
                if (retry != Channel.SendRetries)
                {
                    CommTrace.Trace(this, "Send failed. Retried {0} time", (Channel.SendRetries - retry).ToString());
                }
                retry--;
            
            } while (err != Err.Ok && retry > 0);

            OnTransmission?.Invoke(this, err);

            return err;
        }

        #endregion Transmission methods

    }
}
