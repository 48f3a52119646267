namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Codes of the container blocks of an application binary file (see <see cref="Targeting.BinaryBlockCodes"/>).
    /// </summary>
    public enum CodeContainer : short
    {
        /// <summary>
        /// Application blocks.
        /// </summary>
        application = Targeting.BinaryBlockCodes.Application,

        /// <summary>
        /// Commissioning blocks: commissioning info, profiles, languages, configurations and their CRCs.
        /// </summary>
        commissioning = Targeting.BinaryBlockCodes.Commissioning,

        /// <summary>
        /// Version blocks: CVS revision and IDE version.
        /// </summary>
        cvsVersionInfo = Targeting.BinaryBlockCodes.VersionBlockCode
    }
}
