namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Codes of the firmware blocks: the binaries, or the references that give only their version.
    /// </summary>
    public enum FirmwareSubcode : short
    {
        /// <summary>
        /// Operating system binary.
        /// </summary>
        code = Targeting.BinaryBlockCodes.Os,

        /// <summary>
        /// Operating system reference.
        /// </summary>
        rif = Targeting.BinaryBlockCodes.OsRif,

        /// <summary>
        /// Bootloader binary.
        /// </summary>
        bootLoader = Targeting.BinaryBlockCodes.Bootloader,

        /// <summary>
        /// Bootloader reference.
        /// </summary>
        bootRif = Targeting.BinaryBlockCodes.BootloaderRif
    }
}
