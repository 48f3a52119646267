namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Codes of the resource containers of an application: images, embedded files, languages and fonts
    /// (see the application sub-codes of <see cref="Targeting.BinaryBlockCodes"/>).
    /// </summary>
    public enum CodeSubcontainer : short
    {
        /// <summary>
        /// Images.
        /// </summary>
        imgContainer = Targeting.BinaryBlockCodes.ApplicationImage,

        /// <summary>
        /// Embedded files.
        /// </summary>
        resContainer = Targeting.BinaryBlockCodes.ApplicationEmbedded,

        /// <summary>
        /// Languages.
        /// </summary>
        langContainer = Targeting.BinaryBlockCodes.ApplicationLanguage,

        /// <summary>
        /// Fonts.
        /// </summary>
        fontContainer = Targeting.BinaryBlockCodes.ApplicationFont
    }
}
