namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Versioning system of the sources of an application, first byte of the <see cref="CodeSubversionCVS.Version"/> block.
    /// </summary>
    public enum TypeCVS : byte
    {
        /// <summary>
        /// Unknown or no versioning system.
        /// </summary>
        CvsUndefined = 0,

        /// <summary>
        /// TortoiseSVN: the revision is a 32-bit number.
        /// </summary>
        CvsTortoise = 1,

        /// <summary>
        /// Subversion: the revision is given as bytes.
        /// </summary>
        CvsSubversion = 2,

        /// <summary>
        /// TortoiseSVN over Subversion: the revision is given as bytes.
        /// </summary>
        CvsTortoiseSubversion = 3
    }
}
