using ObvaVex.Commissioning.DataModels;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Extensions
{
    /// <summary>Specifies helper methods for encapsulate commissioning specific operation logic</summary>
    public static class CommissioningExtensions
    {
        /// <summary>Gets the dialog message type, based on the provided diagnostic type</summary>
        /// <param name="diagnosticType">The diagnostic type to convert.</param>
        public static DialogMessageType ToDialogMessageType(this DiagnosticType diagnosticType)
        {
            switch (diagnosticType)
            {
                case DiagnosticType.Message:
                    return DialogMessageType.Information;
                case DiagnosticType.Error:
                    return DialogMessageType.Error;
                case DiagnosticType.Warning:
                    return DialogMessageType.Warning;
                default:
                    return DialogMessageType.Unknown;
            }
        }
    }
}
