namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Sub-codes of the firmware reference blocks (<see cref="FirmwareSubcode.rif"/>, <see cref="FirmwareSubcode.bootRif"/>).
    /// </summary>
    public enum SubCodeContainer : short
    {
        /// <summary>
        /// Version of the referenced binary, as a 32-bit integer.
        /// </summary>
        version = Targeting.BinaryBlockCodes.OsRifTypeInt32
    }
}
