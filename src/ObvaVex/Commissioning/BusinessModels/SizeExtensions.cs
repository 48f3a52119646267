namespace ObvaVex.Utils.Extensions
{
    /// <summary>
    /// Extension methods of sizes
    /// </summary>
    public static class SizeExtensions
    {
        /// <summary>
        /// Divides a size into units of the given size, counting a partial unit as a whole one
        /// (e.g. a size of 1 bit takes 1 byte)
        /// </summary>
        /// <param name="size">Size</param>
        /// <param name="unitSize">Size of the unit</param>
        /// <returns>Number of units</returns>
        public static uint DivideSize(this uint size, uint unitSize)
        {
            return (size + unitSize - 1) / unitSize;
        }
    }
}
