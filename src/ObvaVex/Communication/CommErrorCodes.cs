/*
 * Translates numeric error codes reported by the target into Err values through a position-ordered
 * table. ConvertTargetErr reads only the low 16 bits of a code as an index into that table,
 * GetErrIndex goes the other way from an Err to its position, and ToString passes the converted
 * Err together with the raw code to CommErr for a description.
 */
using System;

namespace ObvaVex.Communication
{
    public static class CommErrorCodes
    {
        /// <summary>
        /// Each entry's position is its code: Ok is 0, Target_FileNotFound is 1, and so on.
        /// Inserting, removing or reordering entries changes which Err every later code maps to, so
        /// new entries belong at the end.
        /// </summary>
        private static Err[] errList = new Err[]{
            // Init
            Err.Ok,
            Err.Target_FileNotFound,
	        Err.Target_CantReadFile,
	        Err.Target_OutOfMemory,
	        Err.Target_InvalidFileFormat,
	        Err.Target_UnknownContainerBlock,
	        Err.Target_BeginBlockError,
	        Err.Target_UnknownVersion,
	        Err.Target_ClearBlockError,
	        Err.Target_ConfigBlockError,
	        Err.Target_CodeBlockError, 

            // Runtime
	        Err.Target_IllegalInstruction,
	        Err.Target_UnsupportedType,
	        Err.Target_IndexOutOfBounds,
	        Err.Target_ErrorDeletingTasks,
	        Err.Target_ErrorWritingFlash,
	        
	        // Online changes
            Err.Target_OnlineChangesInvalidCmd,
	        Err.Target_OnlineChangesCantStopTasks, 

            // String functions
	        Err.Target_InvalidStringLen, 

            // Math functions
	        Err.Target_DivByZero,
	        Err.Target_NegativeSquareRoot, 
	        Err.Target_ZeroNegativeLogarithm,
	        
	        // File I/O
	        Err.Target_UnableToWriteFile,
	        
	        // General
	        Err.Target_DownloadIncompleted,
	        Err.Target_UnbalancedRetStack,
	        Err.Target_UnbalancedEvStack,
	        Err.Target_CorruptedEvStack, 
	        Err.Target_CorruptedRetStack,
	        Err.Target_InvalidSysCall, 
	        Err.Target_UnbalancedLocalStack, 
	        Err.Target_StringInvalidPos,
	        Err.Target_TaskExceedDeadline, 
	        Err.Target_AssertFail, 
	        Err.Target_AppForceColdStart, 
	        Err.Target_BlockNotFound, 
	        Err.Target_SystemOverloadedError, 
	        Err.Target_NeverEndingLoop, 
	        Err.Target_UnknownVMOption, 
	        Err.Target_InvalidVMOption, 
	        Err.Target_NullReference, 
	        Err.Target_InitTaskFailed, 
	        Err.Target_NullPointer, 

	        // Security
	        Err.Target_WrongPassword, 
	        Err.Target_PasswordLengthWrong, 
	        Err.Target_ChangePasswordDenied,
	        Err.Target_NeedBinarySecurity,  
	        Err.Target_NeedConnectSecurity,  

            // Socket functions
	        Err.Target_Syscall_Error, 
	        Err.Target_Invalid_Param, 
	        Err.Target_OpNotAllowed, 

            // Extra control in retain writes
            Err.Target_RetainWrittenTooOften, 

            // Arrays
            Err.Target_SubRangeOutOfRange,

            // Application
            Err.Target_ApplicationInvalidCallSequence,

            // NFC
            Err.Target_NfcSaveTooOften,
            Err.Target_InvalidDatetimeFormat,

            // Authentication
            Err.Target_AppNotAuth,

            Err.Target_ApplicationApiCalledFromWrongTask,

            Err.Target_RetainErrorAccess,
            Err.Target_DecompressionFailed,
            
            Err.Target_InvalidIdeEvent,
            Err.Target_InvalidApiParam
        };

        /// <summary>
        /// The base value is shifted into the upper 16 bits, so it never overlaps the low-16-bit
        /// index that ConvertTargetErr reads.
        /// </summary>
        public static readonly uint BaseErrorCodeOffset = 0x0953 << 16;

        public static string ToString(int targetCode)
        {
            return CommErr.GetErrDescr(ConvertTargetErr(targetCode), targetCode);
        }


        /// <summary>
        /// Returns the entry's position in errList, which is the inverse of ConvertTargetErr for
        /// every listed Err.
        /// </summary>
        public static int GetErrIndex(Err errCode)
        {
            return errList.IndexOf(errCode);
        }

        public static Err ConvertTargetErr(int targetCode)
        {
            Err error;

            // Masking drops the upper 16 bits and any sign, so code is always 0 to 65535. For
            // example, (0x0953 << 16) | 2 masks to 2, which maps to Target_CantReadFile.
            var code = targetCode & 0xFFFF;
            if (code < errList.Length)
            {
                error = errList[code];
            }
            else
            {
                // Any index past the end of the table, such as 0xFFFF, falls back to
                // Target_GenericError instead of throwing.
                error = Err.Target_GenericError;
            }
            return error;
        }
    }
}
