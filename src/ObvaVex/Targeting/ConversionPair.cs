namespace ObvaVex.Targeting
{
    /// <summary>
    /// Represents a resulting pair for convertions.
    /// </summary>
    public sealed class ConversionPair
    {
        /// <summary>
        /// The converter.
        /// </summary>
        public ConversionConverter Converter { get; private set; }

        /// <summary>
        /// The zone contaning the converter.
        /// </summary>
        public ConversionZone Zone { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionPair"/>.
        /// </summary>
        /// <param name="zone">The Zone containing the converter.</param>
        /// <param name="converter">The Resulting converter.</param>
        public ConversionPair(ConversionZone zone, ConversionConverter converter)
        {
            Zone = zone;
            Converter = converter;
        }
    }
}
