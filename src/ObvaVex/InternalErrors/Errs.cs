/*
 * Unsigned result codes grouped by area, each area with a generic error and a generic warning,
 * plus extra names for some codes.
 */
namespace ObvaVex.InternalErrors
{
    public enum Errs : uint
    {
        Ok = 0,

        /// <summary>
        /// Area codes are multiples of 16777216 (0x01000000). Each area's warning lies 8388608
        /// above its error, and specific errors count up by one from the area's generic error.
        /// </summary>
        GenericError = 16777216,
        GenericWarning = 25165824,

        IDEGenericError = 33554432,
        IDEGenericWarning = 41943040,

        CommissioningGenericError = 50331648,
        CommissioningWorkspaceLoadDuplicatedParameters = 50331649,
        CommissioningWorkspaceLoadInvalidLanguageFile = 50331650,
        CommissioningWorkspaceDataInvalid = 50331651,
        PriberoParserFail = 50331652,

        CommissioningGenericWarning = 58720256,

        // Other names of the results above
        ErrNone = Ok,
        /// <summary>
        /// An alias shares the number of its target, so a switch cannot list both as separate
        /// cases.
        /// </summary>
        ErrPrInvalidWorkspaceData = CommissioningWorkspaceLoadDuplicatedParameters,
        ErrInvalidPRjData = CommissioningWorkspaceLoadInvalidLanguageFile
    }
}
