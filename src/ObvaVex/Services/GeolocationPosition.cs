/*
 * Holds an optional latitude and longitude. The public constructor always sets both, so only the
 * shared Unknown instance, built by the private constructor, is unknown.
 */
namespace ObvaVex.Services
{
    public class GeolocationPosition
    {
        public static GeolocationPosition Unknown = new GeolocationPosition();

        public bool IsUnknown => !Latitude.HasValue || !Longitude.HasValue;

        public double? Latitude { get; }

        public double? Longitude { get; }

        private GeolocationPosition()
        {
        }

        public GeolocationPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public override string ToString()
        {
            if (IsUnknown)
                return "Unknown";
            // Formats with the current culture, for example "12.5, -3.25" where the decimal
            // separator is a period.
            return $"{Latitude}, {Longitude}";
        }
    }
}
