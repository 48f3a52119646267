namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Severity of a <see cref="Diagnostic"/></summary>
    public enum DiagnosticType
    {
        /// <summary>Information</summary>
        Message,
        /// <summary>Warning</summary>
        Warning,
        /// <summary>Error</summary>
        Error
    }
}
