namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Sub-codes of the <see cref="CodeContainer.application"/> blocks.
    /// </summary>
    public enum CodeSubApplication : short
    {
        /// <summary>
        /// Project information.
        /// </summary>
        projectFileBlock = Targeting.BinaryBlockCodes.ApplicationInfo,

        /// <summary>
        /// Persistence table.
        /// </summary>
        persistenceBlock = Targeting.BinaryBlockCodes.ApplicationPersistence,

        /// <summary>
        /// Application metadata.
        /// </summary>
        metadati = Targeting.BinaryBlockCodes.ApplicationMeta,

        /// <summary>
        /// Retention block.
        /// </summary>
        retentionBlock = Targeting.BinaryBlockCodes.ApplicationRetention,

        /// <summary>
        /// Device information.
        /// </summary>
        deviceInfo = Targeting.BinaryBlockCodes.ApplicationDevice
    }
}
