namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Header sizes, in bytes, of the requests of each function: what they take from the
    /// maximum size of a message
    /// </summary>
    public static class FunctionType
    {
        /// <summary>
        /// Memory areas for periodic reading: section index, count and size (2+2+2)
        /// </summary>
        public const int FSettingsMemoryAreas = 6;
    }
}
