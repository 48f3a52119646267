using System;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// CODESYS 3 binary blocks
    /// </summary>
    public static class BinaryBlockCodes
    {
        /// <summary>
        /// OS
        /// </summary>
        public const short Os = 5;
        public const short OsRif = 6;
        public const short Bootloader = 176;
        public const short BootloaderRif = 177;

        /// <summary>
        /// OS Rif Type (used also in compatible_ls for bootloader)
        /// </summary>
        public const short OsRifTypeInt32 = 1;
        public const short BootloaderRifTypeInt32 = 1;

        /// <summary>
        /// Application
        /// </summary>
        public const short Application = 953;
        public const short ApplicationConfig = 2;
        public const short ApplicationPou = 3;
        public const short ApplicationChannels = 7;    // Task removed from this block code, since it is usefull to execute the test without perforing an application download
        public const short ApplicationInit = 8;
        public const short ApplicationInfo = 9;
        public const short ApplicationPersistence = 10;
        public const short ApplicationImage = 11;
        public const short ApplicationEmbedded = 12;
        public const short ApplicationLanguage = 13;
        public const short ApplicationMeta = 14;
        public const short ApplicationFont = 15;
        public const short ApplicationRetention = 16;
        public const short ApplicationDevice = 17;
        public const short ApplicationUoM = 18;

        /// <summary>
        /// Security
        /// </summary>
        public const short Security = 954;
        public const short SecurityRsakey = 1;

        /// <summary>
        /// Firmware Commissioning blocks
        /// </summary>
        public const short Commissioning = 955;
        public const short CommissioningInfo = 1;
        public const short CommissioningProfiles = 2;
        public const short CommissioningNfcCrc = 3;
        public const short CommissioningLanguages = 4;
        public const short CommissioningBinaryConfigurations = 5;
        public const short CommissioningTextualConfigurations = 6;
        public const short CommissioningStcCrc = 7;
        public const short CommissioningProfilesCrc = 8;
        public const short CommissioningLanguagesCrc = 9;
        public const short CommissioningBinaryConfigurationsCrc = 10;
        public const short CommissioningTextualConfigurationsCrc = 11;

        /// <summary>
        /// Block code used for the referenced application
        /// </summary>
        public const short VersionBlockCode = 956;

        /// <summary>
        /// Block code used for sizes of symbols
        /// </summary>
        public const short ApplicationSizesInfo = 957;

        /// <summary>
        /// Minimum support block code
        /// </summary>
        public const short MinimumRuntimeSupport = 958;

        /// <summary>
        /// Revision CVS extracted from the application
        /// </summary>
        public const short VersionBlockCodeRevisionCVS = 1;

        /// <summary>
        /// Revision IDE (CS3) extracted from the application
        /// </summary>
        public const short VersionBlockCodeRevisionIDE = 2;

        /// <summary>
        /// Firmware is the lowest sub-code on the minimum supported runtime
        /// </summary>
        public const short MinimumRuntimeSupportFirmwareSubcode = 1;

        /// <summary>
        /// Boot is the highest sub-code on the minimum supported runtime
        /// </summary>
        public const short MinimumRuntimeSupportBootSubcode = 2;

        /// <summary>
        /// Application size is the only symbol sizes
        /// </summary>
        public const short ApplicationSizeSubcode = 1;
    }
}
