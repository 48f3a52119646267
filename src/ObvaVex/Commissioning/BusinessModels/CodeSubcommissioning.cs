namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Sub-codes of the <see cref="CodeContainer.commissioning"/> blocks.
    /// </summary>
    public enum CodeSubcommissioning : short
    {
        /// <summary>
        /// Compressed commissioning info (.stc).
        /// </summary>
        commissioningInfo = Targeting.BinaryBlockCodes.CommissioningInfo,

        /// <summary>
        /// Compressed tar of the profile files.
        /// </summary>
        profileFiles = Targeting.BinaryBlockCodes.CommissioningProfiles,

        /// <summary>
        /// CRC of the NFC layout.
        /// </summary>
        nfc = Targeting.BinaryBlockCodes.CommissioningNfcCrc,

        /// <summary>
        /// Compressed tar of the language files.
        /// </summary>
        langFiles = Targeting.BinaryBlockCodes.CommissioningLanguages,

        /// <summary>
        /// Binary configurations.
        /// </summary>
        binCfg = Targeting.BinaryBlockCodes.CommissioningBinaryConfigurations,

        /// <summary>
        /// Compressed tar of the configuration files.
        /// </summary>
        cfgFiles = Targeting.BinaryBlockCodes.CommissioningTextualConfigurations,

        /// <summary>
        /// CRC of the commissioning info.
        /// </summary>
        stc = Targeting.BinaryBlockCodes.CommissioningStcCrc,

        /// <summary>
        /// CRC of the profile files.
        /// </summary>
        profileFilesCrc = Targeting.BinaryBlockCodes.CommissioningProfilesCrc,

        /// <summary>
        /// CRC of the language files.
        /// </summary>
        langFilesCrc = Targeting.BinaryBlockCodes.CommissioningLanguagesCrc,

        /// <summary>
        /// CRC of the binary configurations.
        /// </summary>
        binCfgCrc = Targeting.BinaryBlockCodes.CommissioningBinaryConfigurationsCrc,

        /// <summary>
        /// CRC of the configuration files.
        /// </summary>
        cfgFilesCrc = Targeting.BinaryBlockCodes.CommissioningTextualConfigurationsCrc
    }
}
