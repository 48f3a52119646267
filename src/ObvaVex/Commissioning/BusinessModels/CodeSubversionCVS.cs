namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Sub-codes of the <see cref="CodeContainer.cvsVersionInfo"/> blocks.
    /// </summary>
    public enum CodeSubversionCVS : short
    {
        /// <summary>
        /// Kind of versioning system, modified flag and revision.
        /// </summary>
        Version = Targeting.BinaryBlockCodes.VersionBlockCodeRevisionCVS,

        /// <summary>
        /// Version of the IDE that built the application.
        /// </summary>
        VersionIDE = Targeting.BinaryBlockCodes.VersionBlockCodeRevisionIDE
    }
}
