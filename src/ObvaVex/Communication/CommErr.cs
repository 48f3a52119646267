/*
 * Keeps one process-wide table that maps each Err code to the text shown for it, and turns a code
 * plus optional arguments into a message. The static constructor fills the table once. Most
 * defaults are built by inserting an error-specific resource string into a group-wide generic
 * template. Code that detects a failure calls SetErr to attach arguments to the code's entry and
 * gets the code back. Later, GetErrDescr picks the override, the default or the enum name, and
 * fills placeholders when the stored arguments match the expected count. Arguments live on the
 * shared entry, so a later SetErr for the same code replaces those of an earlier one.
 */
using System;
using System.Collections.Generic;
using ObvaVex.Utils;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Holds only static members, so there is no per-instance state and every caller reads and
    /// writes the same table.
    /// </summary>
    public class CommErr
    {
        /// <summary>
        /// Entry for one error code. Descr takes priority over Default when it is non-empty. NrArgs
        /// is the count that Args must match for GetErrDescr to fill in the placeholders itself.
        /// </summary>
        public class ErrInfo
        {
            /// <summary>
            /// Override text. It starts empty, so Default is used until something assigns a
            /// non-empty string.
            /// </summary>
            public string Descr;
            /// <summary>
            /// Text used when Descr is empty. SetDefaults reassigns it after construction.
            /// </summary>
            public string Default;
            /// <summary>
            /// Counted only once, in the constructor, from the text passed there. Reassigning
            /// Default later does not update it. GetErrDescr compares it with Args.Length even when
            /// Descr is the text being formatted.
            /// </summary>
            public int NrArgs;
            /// <summary>
            /// Null until SetErr stores the params array of a call. A SetErr call with no extra
            /// arguments stores an empty array, not null.
            /// </summary>
            public Object[] Args;

            public ErrInfo(string defaultDescr)
            {
                Descr = "";
                Default = defaultDescr;
                NrArgs = this.GetNrArgs(defaultDescr);
                Args = null;
            }

            /// <summary>
            /// Delegates to StringFormat.GetMinimumArgCount; its result is the count that
            /// Args.Length must equal before GetErrDescr formats the stored text.
            /// </summary>
            private int GetNrArgs(string descr)
            {
                return StringFormat.GetMinimumArgCount(descr);
            }
        }

        /// <summary>
        /// Keyed by Err and filled by the static constructor. A code never passed to SetDefaults
        /// has no entry: GetErrDescr reports it as N/A and SetErr ignores it.
        /// </summary>
        private static Dictionary<Err, ErrInfo> errs = new Dictionary<Err, ErrInfo>();

        /// <summary>
        /// Builds the message for err from its stored entry and any arguments SetErr attached,
        /// without taking call-time arguments.
        /// </summary>
        public static string GetErrDescr(Err err)
        {
            // NoError yields null rather than text, so callers can test the result for null to
            // mean no error.
            if (err == Err.NoError) return null;

            // Unregistered codes still get text built from the enum name: for a code named X the
            // result is "N/A (X)", and no stored arguments are applied.
            if (!errs.ContainsKey(err))
                return String.Format("N/A ({0})", err.ToString());

            ErrInfo errInfo = errs[err];

            // Fallback order is the override, then the default, then the enum member name, so the
            // result is never empty for a registered code.
            string s;
            if (!String.IsNullOrEmpty(errInfo.Descr))
                s = errInfo.Descr;
            else if (!String.IsNullOrEmpty(errInfo.Default))
                s = errInfo.Default;
            else
                s = err.ToString();

            // Formats only when the stored argument count equals NrArgs. For example, with NrArgs
            // 2 and Args of length 2, {0} and {1} are filled. With Args of length 1, or with Args
            // null, the template comes back unformatted with its braces in place.
            if (errInfo.Args != null && errInfo.NrArgs == errInfo.Args.Length)
                s = String.Format(s, errInfo.Args);
            return s;
        }

        /// <summary>
        /// Variant for arguments supplied at call time. It gets the text from the other overload,
        /// then formats that text again with args.
        /// </summary>
        public static string GetErrDescr(Err err, params object[] args)
        {
            string s = GetErrDescr(err);
            // Passes on the null for NoError without formatting.
            if (s == null)
                return null;
            // Also runs when the first overload already formatted the text with stored Args, so
            // the text can be formatted twice. String.Format throws FormatException if the text
            // holds a placeholder index at or beyond args.Length, or an unmatched brace.
            s = String.Format(s, args);
            return s;
        }

        /// <summary>
        /// Attaches args to err's shared entry and returns err unchanged, so a failing method can
        /// write return CommErr.SetErr(code, a, b) in one step. For a code with no entry the
        /// arguments are dropped and err is still returned. The array replaces whatever an earlier
        /// call stored for the same code and stays until the next SetErr for it.
        /// </summary>
        public static Err SetErr(Err err, params object[] args)
        {
            if (errs.ContainsKey(err))
                errs[err].Args = args;
            return err;
        }


        /// <summary>
        /// Runs once, before the first use of CommErr, and registers the known codes. UnknownError
        /// and the Master, Memory, Security and Special groups use the single-text overload, so
        /// their text has no group prefix. The other groups wrap a specific string in a group-wide
        /// generic one.
        /// </summary>
        static CommErr()
        {
            lock (errs)
            {
                // Registered with its resource text as the whole default, with no generic wrapper.
                SetDefaults(Err.UnknownError, Resources.Resources.ErrUnknownError);

                /// Errors in the Serial Communication.
                SetDefaults(Err.Ser485_NotConnected, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_NotConnected);
                // All serial entries share one generic template, so changing that resource changes
                // the prefix of every one of them at once.
                SetDefaults(Err.Ser485_ConnectIO, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ConnectIO_0);
                SetDefaults(Err.Ser485_ConnectInvalidArgs, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ConnectInvalidArgs_0);
                SetDefaults(Err.Ser485_ConnectAuthorization, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ConnectAuthorization_0);
                SetDefaults(Err.Ser485_ConnectNotSupported, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ConnectNotSupported_0);
                SetDefaults(Err.Ser485_ConnectInvalidOp, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ConnectInvalidOp_0);
                SetDefaults(Err.Ser485_Send, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_Send_0_1);
                SetDefaults(Err.Ser485_ReceivedNoBytes, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ReceivedNoBytes_0);
                SetDefaults(Err.Ser485_Receive, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_Receive_0_1);
                SetDefaults(Err.Ser485_ReceiveTimeout, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_ReceiveTimeout_0);
                SetDefaults(Err.Ser485_SendTimeout, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_SendTimeout_0);
                SetDefaults(Err.Ser485_AlreadyOpened, Resources.Resources.ErrSer485GenericMessage, Resources.Resources.ErrSer485_AlreadyOpened);

                /// Erros in the TCP Communication.
                SetDefaults(Err.Tcp_NotConnected, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_NotConnected);
                // Composed the same way as the serial group but with the TCP generic template.
                // Placeholders inside the specific strings survive into Default because
                // String.Format does not parse the text of an inserted argument again.
                SetDefaults(Err.Tcp_Connect, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_Connect_0);
                SetDefaults(Err.Tcp_ConnectTimeout, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_ConnectTimeout_0_1);
                SetDefaults(Err.Tcp_Send, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_Send_0_1);
                SetDefaults(Err.Tcp_SentNoBytes, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_SentNoBytes_0);
                SetDefaults(Err.Tcp_Receive, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_Receive_0_1);
                SetDefaults(Err.Tcp_ReceiveTimeout, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_ReceiveTimeout_0);
                SetDefaults(Err.Tcp_SendTimeout, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_SendTimeout_0);
                SetDefaults(Err.Tcp_DropByHost, Resources.Resources.ErrTcpGenericMessage, Resources.Resources.ErrTcp_DropByHost);

                /// Errors in the Bluetooth communication.
                SetDefaults(Err.Bluetooth_Connect, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_Connect);
                // Bluetooth entries all use the Bluetooth generic template as their prefix.
                SetDefaults(Err.Bluetooth_Disconnect, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_Disconnect);
                SetDefaults(Err.Bluetooth_NotConnected, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_NotConnected);
                SetDefaults(Err.Bluetooth_Receive, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_Receive);
                SetDefaults(Err.Bluetooth_Send, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_Send);
                SetDefaults(Err.Bluetooth_DeviceNotFound, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_DeviceNotFound);
                SetDefaults(Err.Bluetooth_ServiceNotFound, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_ServiceNotFound);
                SetDefaults(Err.Bluetooth_CharacteristicsNotFound, Resources.Resources.ErrBluetoothGenericMessage, Resources.Resources.ErrBluetooth_CharacteristicsNotFound);

                /// Errors in the Generic IO implementation.
                SetDefaults(Err.GeneriCIO_NotConnected, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_NotConnected);
                // Generic IO entries share their own generic template, separate from the serial
                // and TCP ones.
                SetDefaults(Err.GeneriCIO_NoDelegates, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_NoDelegates);
                SetDefaults(Err.GeneriCIO_InitFail, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_InitFail);
                SetDefaults(Err.GeneriCIO_OpenFail, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_OpenFail);
                SetDefaults(Err.GeneriCIO_Send, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_Send);
                SetDefaults(Err.GeneriCIO_Receive, Resources.Resources.ErrGenericIOGenericMessage, Resources.Resources.ErrGeneriCIO_Receive);

                /// Errors resulting from the parsing of the 2nd level envelope.
                SetDefaults(Err.Layer2ndLevel_AbortReceived, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_AbortReceived_0);
                // Envelope-parsing entries share one generic template. Their arguments reach the
                // text only when SetErr stores exactly NrArgs values or GetErrDescr is given them
                // directly.
                SetDefaults(Err.Layer2ndLevel_InvalidMsgLen, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_InvalidMsgLen_0);
                SetDefaults(Err.Layer2ndLevel_InvalidResponse, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_InvalidResponse_0);
                SetDefaults(Err.Layer2ndLevel_UnknownResponseType, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_UnknownResponseType_0);
                SetDefaults(Err.Layer2ndLevel_InvalidAckType, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_InvalidAckType_0_1);
                SetDefaults(Err.Layer2ndLevel_ReceiveBufferTooSmall, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_ReceiveBufferTooSmall_0_1);
                SetDefaults(Err.Layer2ndLevel_TargetVersionNotMatch, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_TargetVersionNotMatch_0_1);
                SetDefaults(Err.Layer2ndLevel_SequenceIdNotMatch, Resources.Resources.ErrLayer2ndLevelGenericMessage, Resources.Resources.ErrLayer2ndLevel_SequenceIdNotMatch);

                /// Errors resulting from the parsing of the Modbus frames.
                SetDefaults(Err.LayerModbus_CrcNotMatch, Resources.Resources.ErrLayerModbusGenericMessage, Resources.Resources.ErrModbus_CrcNotMatch);
                // Modbus frame entries use the Modbus generic template. The resource names for
                // their specific texts start with ErrModbus rather than ErrLayerModbus.
                SetDefaults(Err.LayerModbus_NodeNotMatch, Resources.Resources.ErrLayerModbusGenericMessage, Resources.Resources.ErrModbus_NodeNotMatch_0_1);
                SetDefaults(Err.LayerModbus_FuncIdNotMatch, Resources.Resources.ErrLayerModbusGenericMessage, Resources.Resources.ErrModbus_FuncIdNotMatch_0);

                /// Errors resulting from the Protocol parsing.
                SetDefaults(Err.Protocol_VersionError, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_VersionError_0_1);
                // Protocol entries share the protocol generic template, composed at registration
                // like the groups above.
                SetDefaults(Err.Protocol_ExeCmdTimeout, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_ExeCmdTimeout_0_1);
                SetDefaults(Err.Protocol_ExeCmdError, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_ExeCmdError_0_1_2);
                SetDefaults(Err.Protocol_ExceededSendingMaxDataLength, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_ExceededSendingMaxDataLength);
                SetDefaults(Err.Protocol_ExceededReceivingMaxDataLength, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_ExceededReceivingMaxDataLength);
                SetDefaults(Err.Protocol_EngineNotRunning, Resources.Resources.ErrProtocolGenericMessage, Resources.Resources.ErrProtocol_EngineNotRunning_0);

                /// Master errors.
                SetDefaults(Err.Master_NotConnected, Resources.Resources.ErrMaster_NotConnected);
                // Master entries use their resource text as the whole default, without a generic
                // wrapper, so any placeholders in it are counted directly into NrArgs.
                SetDefaults(Err.Master_NotAvailable, Resources.Resources.ErrMaster_NotAvailable);
                SetDefaults(Err.Master_NoDataAvailable, Resources.Resources.ErrMaster_NoDataAvailable);
                SetDefaults(Err.Master_ProfilingOutOfMemory, Resources.Resources.ErrMaster_ProfilingOutOfMemory);
                SetDefaults(Err.Master_StartProfilingError, Resources.Resources.ErrMaster_StartProfilingError_0);
                SetDefaults(Err.Master_StopProfilingError, Resources.Resources.ErrMaster_StopProfilingError_0);
                SetDefaults(Err.Master_ExeCmdError, Resources.Resources.ErrMaster_ExeCmdError_0_1);
                SetDefaults(Err.Master_ExeCmdTimeout, Resources.Resources.ErrMaster_ExeCmdTimeout_0);
                SetDefaults(Err.Master_UnmatchedTaskCount, Resources.Resources.ErrMaster_UnmatchedTaskCount_0_1);
                SetDefaults(Err.Master_PouEntryPointInvalid, Resources.Resources.ErrMaster_PouEntryPointInvalid_0_1);
                SetDefaults(Err.Master_ProfilingError, Resources.Resources.ErrMaster_ProfilingError);
                SetDefaults(Err.Master_UserAbort, Resources.Resources.ErrMaster_UserAbort);
                SetDefaults(Err.Master_SemaphoreNotFound, Resources.Resources.ErrMaster_SemaphoreNotFound);
                SetDefaults(Err.Master_SnapshotSignatureNotValid, Resources.Resources.ErrMaster_SnapshotSignatureNotValid);
                SetDefaults(Err.Master_SnapshotVersionNotValid, Resources.Resources.ErrMaster_SnapshotVersionNotValid);
                SetDefaults(Err.Master_PasswordLengthMismatch, Resources.Resources.ErrMaster_PasswordLengthMismatch);
                SetDefaults(Err.Master_OldPasswordWrong, Resources.Resources.ErrMaster_OldPasswordWrong);
                SetDefaults(Err.Master_ConnectionPasswordWrong, Resources.Resources.ErrMaster_ConnectionPasswordWrong);
                SetDefaults(Err.Master_IncompatibilityMajor, Resources.Resources.ErrMaster_IncompatibilityMajor_0_1);
                SetDefaults(Err.Master_IncompatibilityMinor, Resources.Resources.ErrMaster_IncompatibilityMinor_0_1);
                SetDefaults(Err.Master_IncompatibilityCpu64Bit, Resources.Resources.ErrMaster_IncompatibilityCpu64Bit);
                SetDefaults(Err.Master_GetRTOptionExceedDeviceMessageBuffer, Resources.Resources.ErrMaster_GetRTOptionExceedDeviceMessageBuffer);
                SetDefaults(Err.Master_SetRTOptionExceedDeviceMessageBuffer, Resources.Resources.ErrMaster_SetRTOptionExceedDeviceMessageBuffer);
                SetDefaults(Err.Master_AppBlockNotFound, Resources.Resources.ErrMaster_AppBlockNotFound_0_1);
                SetDefaults(Err.Master_ExtraInfoNotAvailable, Resources.Resources.ErrMaster_ExtraInfoNotAvailable_0);
                SetDefaults(Err.Master_TransportOrEncapsulationNotSupported, Resources.Resources.ErrMaster_TransportOrEncapsulationNotSupported);
                SetDefaults(Err.Master_MemoryInfoIsInvalid, Resources.Resources.ErrMaster_MemoryInfoIsInvalid);
                SetDefaults(Err.Master_UnableInitMemAreas, Resources.Resources.ErrMaster_UnableInitMemAreas);
                SetDefaults(Err.Master_MemAreasExceedCapability, Resources.Resources.ErrMaster_MemAreasExceedCapability);
                SetDefaults(Err.Master_UnableSetMemoryAreas, Resources.Resources.ErrMaster_UnableSetMemoryAreas);
                SetDefaults(Err.Master_UnableSetMemoryAreasMismatch, Resources.Resources.ErrMaster_UnableSetMemoryAreasMismatch);
                SetDefaults(Err.Master_GenericError, Resources.Resources.ErrMaster_GenericError);


                /// Errors caused by memory operations on target.
                SetDefaults(Err.Memory_CannotRemove, Resources.Resources.ErrMemory_CannotRemove_0);
                // Memory entries, like the Master group, are registered without a generic prefix.
                SetDefaults(Err.Memory_CannotAdd, Resources.Resources.ErrMemory_CannotAdd_0);
                SetDefaults(Err.Memory_CannotStopEngine, Resources.Resources.ErrMemory_CannotStopEngine);
                SetDefaults(Err.Memory_SectionNotFound, Resources.Resources.ErrMemory_SectionNotFound);
                SetDefaults(Err.Memory_UnableSetMemoryAreasNotEnoughMemory, Resources.Resources.ErrMemory_UnableSetMemoryAreasNotEnoughMemory);

                /// Errors caused by the Target.
                SetDefaults(Err.Target_FileNotFound, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_FileNotFound_0);
                // Target entries wrap their specific text in the target generic template, except
                // for the profiling entry registered below.
                SetDefaults(Err.Target_CantReadFile, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_CantReadFile_0);
                SetDefaults(Err.Target_OutOfMemory, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_OutOfMemory_0);
                SetDefaults(Err.Target_InvalidFileFormat, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidFileFormat_0);
                SetDefaults(Err.Target_UnknownContainerBlock, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnknownContainerBlock_0);
                SetDefaults(Err.Target_BeginBlockError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_BeginBlockError_0);
                SetDefaults(Err.Target_UnknownVersion, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnknownVersion_0);
                SetDefaults(Err.Target_ClearBlockError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ClearBlockError_0);
                SetDefaults(Err.Target_ConfigBlockError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ConfigBlockError_0);
                SetDefaults(Err.Target_CodeBlockError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_CodeBlockError_0);
                SetDefaults(Err.Target_IllegalInstruction, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_IllegalInstruction_0);
                SetDefaults(Err.Target_UnsupportedType, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnsupportedType_0);
                SetDefaults(Err.Target_IndexOutOfBounds, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_IndexOutOfBounds_0);
                SetDefaults(Err.Target_ErrorDeletingTasks, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ErrorDeletingTasks_0);
                SetDefaults(Err.Target_ErrorWritingFlash, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ErrorWritingFlash_0);
                SetDefaults(Err.Target_OnlineChangesInvalidCmd, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_OnlineChangesInvalidCmd_0);
                SetDefaults(Err.Target_OnlineChangesCantStopTasks, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_OnlineChangesCantStopTasks_0);
                SetDefaults(Err.Target_InvalidStringLen, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidStringLen_0);
                SetDefaults(Err.Target_DivByZero, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_DivByZero_0);
                SetDefaults(Err.Target_NegativeSquareRoot, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NegativeSquareRoot_0);
                SetDefaults(Err.Target_ZeroNegativeLogarithm, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ZeroNegativeLogarithm_0);
                SetDefaults(Err.Target_UnableToWriteFile, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnableToWriteFile_0);
                SetDefaults(Err.Target_DownloadIncompleted, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_DownloadIncompleted_0);
                SetDefaults(Err.Target_UnbalancedRetStack, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnbalancedRetStack_0);
                SetDefaults(Err.Target_UnbalancedEvStack, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnbalancedEvStack_0);
                SetDefaults(Err.Target_CorruptedEvStack, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_CorruptedEvStack_0);
                SetDefaults(Err.Target_CorruptedRetStack, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_CorruptedRetStack_0);
                SetDefaults(Err.Target_InvalidSysCall, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidSysCall_0);
                SetDefaults(Err.Target_UnbalancedLocalStack, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnbalancedLocalStack_0);
                SetDefaults(Err.Target_StringInvalidPos, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_StringInvalidPos_0);
                SetDefaults(Err.Target_TaskExceedDeadline, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_TaskExceedDeadline_0);
                SetDefaults(Err.Target_AssertFail, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_AssertFail_0);
                SetDefaults(Err.Target_AppForceColdStart, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_AppForceColdStart_0);
                SetDefaults(Err.Target_BlockNotFound, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_BlockNotFound_0);
                SetDefaults(Err.Target_SystemOverloadedError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_SystemOverloadedError_0);
                SetDefaults(Err.Target_NeverEndingLoop, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NeverEndingLoop_0);
                SetDefaults(Err.Target_UnknownVMOption, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_UnknownVMOption_0);
                SetDefaults(Err.Target_InvalidVMOption, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidVMOption_0);
                SetDefaults(Err.Target_NullReference, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NullReference_0);
                SetDefaults(Err.Target_InitTaskFailed, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InitTaskFailed_0);
                // Unlike its neighbours, this entry uses a different generic template. It also
                // pairs the ProfilingInclusive code with the ProfilingNotAvailable specific
                // string.
                SetDefaults(Err.Target_ProfilingInclusive, Resources.Resources.ErrTargetProfilingInclusive, Resources.Resources.ErrTarget_ProfilingNotAvailable_0);
                SetDefaults(Err.Target_NullPointer, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NullPointer_0);
                SetDefaults(Err.Target_WrongPassword, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_WrongPassword_0);
                SetDefaults(Err.Target_PasswordLengthWrong, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_PasswordLengthWrong_0);
                SetDefaults(Err.Target_ChangePasswordDenied, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ChangePasswordDenied_0);
                SetDefaults(Err.Target_NeedBinarySecurity, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NeedBinarySecurity_0);
                SetDefaults(Err.Target_NeedConnectSecurity, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NeedConnectSecurity_0);
                SetDefaults(Err.Target_Syscall_Error, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_Syscall_Error_0);
                SetDefaults(Err.Target_Invalid_Param, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_Invalid_Param_0);
                SetDefaults(Err.Target_RetainWrittenTooOften, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_RetainWrittenTooOften_0);
                SetDefaults(Err.Target_SubRangeOutOfRange, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_SubRangeOutOfRange_0);
                SetDefaults(Err.Target_ApplicationInvalidCallSequence, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ApplicationInvalidCallSequence_0);
                SetDefaults(Err.Target_NfcSaveTooOften, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_NfcSaveTooOften_0);
                SetDefaults(Err.Target_InvalidDatetimeFormat, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidDatetimeFormat);
                SetDefaults(Err.Target_AppNotAuth, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_AppNotAuth);
                SetDefaults(Err.Target_ApplicationApiCalledFromWrongTask, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_ApplicationApiCalledFromWrongTask);
                SetDefaults(Err.Target_RetainErrorAccess, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_RetainErrorAccess);
                SetDefaults(Err.Target_DecompressionFailed, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_DecompressionFailed);
                SetDefaults(Err.Target_InvalidIdeEvent, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidIdeEvent);
                SetDefaults(Err.Target_InvalidApiParam, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_InvalidApiParam);
                SetDefaults(Err.Target_GenericError, Resources.Resources.ErrTargetGenericMessage, Resources.Resources.ErrTarget_GenericError_0);

                /// Errors caused by the Boot sector
                SetDefaults(Err.Boot_InvalidCommand, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_InvalidCommand);
                // Boot entries share the boot generic template. Some of the specific strings carry
                // placeholders that stay in the composed default.
                SetDefaults(Err.Boot_InvalidPacket, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_InvalidPacket);
                SetDefaults(Err.Boot_InvalidParam, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_InvalidParam);
                SetDefaults(Err.Boot_NoSpace, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_NoSpace);
                SetDefaults(Err.Boot_NoAccess, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_NoAccess);
                SetDefaults(Err.Boot_CannotWrite, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_CannotWrite);
                SetDefaults(Err.Boot_CannotRead, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_CannotRead);
                SetDefaults(Err.Boot_DoesNotExist, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_DoesNotExist);
                SetDefaults(Err.Boot_Unknown, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_Unknown);
                SetDefaults(Err.Boot_FileSystemStringTooLong, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_FileSystemStringTooLong_0_1);
                SetDefaults(Err.Boot_FlashUnknownCommand, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_FlashUnknownCommand);
                SetDefaults(Err.Boot_MessageToBeSentTooLong, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_MessageToBeSentTooLong_0_1);
                SetDefaults(Err.Boot_ReceivedUnknowCommand, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_ReceivedUnknowCommand_0);
                SetDefaults(Err.Boot_ReceivedInvalidMessage, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_ReceivedInvalidMessage);
                SetDefaults(Err.Boot_FunctionNotSupported, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_FunctionNotSupported_0);
                SetDefaults(Err.Boot_GenericError, Resources.Resources.ErrBootGenericMessage, Resources.Resources.ErrBoot_GenericError);


                /// Errors caused by the Snapshot support.
                SetDefaults(Err.SnapShot_Invalid, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_Invalid);
                // Snapshot entries share the snapshot generic template and are composed the same
                // way as the other prefixed groups.
                SetDefaults(Err.SnapShot_FunctionNotAvailable, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_FunctionNotAvailable_0);
                SetDefaults(Err.SnapShot_MemoryNotFound, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_MemoryNotFound_0_1);
                SetDefaults(Err.SnapShot_TaskNumberMismatch, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_TaskNumberMismatch);
                SetDefaults(Err.SnapShot_UnmatchedSignature, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_UnmatchedSignature);
                SetDefaults(Err.SnapShot_UnsupportedVersion, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_UnsupportedVersion);
                SetDefaults(Err.SnapShot_GenericError, Resources.Resources.ErrSnapshotGenericMessage, Resources.Resources.ErrSnapShot_GenericError);

                /// Errors caused by the Security API on the target
                SetDefaults(Err.Security_EmptyPassword, Resources.Resources.ErrSecurity_EmptyPassword);
                // Security entries are registered without a generic prefix, the same as the Master
                // and Memory groups.
                SetDefaults(Err.Security_PasswordTooLong, Resources.Resources.ErrSecurity_PasswordTooLong);
                SetDefaults(Err.Security_DecodeFailed, Resources.Resources.ErrSecurity_DecodeFailed_0);
                SetDefaults(Err.Security_EncodeFailed, Resources.Resources.ErrSecurity_EncodeFailed_0);
                SetDefaults(Err.Security_GenericError, Resources.Resources.ErrSecurity_GenericError);

                /// Special errors.
                SetDefaults(Err.Special_SysErrFreezeEnabled, Resources.Resources.ErrSpecial_SysErrFreezeEnabled);
            }
        }

        /// <summary>
        /// Builds the default by inserting specificDescr at genericDescr's {0}. The inserted text
        /// is not parsed again, so placeholders in the specific string remain for GetErrDescr. For
        /// example, a generic "Serial: {0}" and a specific "Send to {0} failed: {1}" give "Serial:
        /// Send to {0} failed: {1}". If genericDescr holds a placeholder index above 0,
        /// String.Format throws here, inside the static constructor, and the first use of CommErr
        /// then fails with TypeInitializationException.
        /// </summary>
        private static void SetDefaults(Err err, string genericDescr, string specificDescr)
        {
            SetDefaults(err, String.Format(genericDescr, specificDescr));
        }

        /// <summary>
        /// Adds an entry on first registration. A repeated call for the same code only replaces
        /// Default, and NrArgs stays counted from the first text.
        /// </summary>
        private static void SetDefaults(Err err, string defaultDescr)
        {
            if (!errs.ContainsKey(err))
                errs.Add(err, new ErrInfo(defaultDescr));
            // Also runs for a new entry, where it assigns the same string the ErrInfo constructor
            // has just stored.
            errs[err].Default = defaultDescr;
        }
    }
}
