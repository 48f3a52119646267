using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Default geolocation service implementation in Xamarin
    /// </summary>
    public class MobileGeolocationService : DefaultGeolocationService
    {
        #region Helpers

        /// <summary>
        /// Response from the address reverse geographic lookup service
        /// </summary>
        private class ReverseGeocodingResponse
        {
            /// <summary>
            /// Latitude of the searched address
            /// </summary>
            public double Latitude { get; }

            /// <summary>
            /// Longitude of the searched address
            /// </summary>
            public double Longitude { get; }

            /// <summary>
            /// Display name for the searched address
            /// </summary>
            public string DisplayName { get; }

            /// <summary>
            /// Additional data about the address
            /// </summary>
            public Address Address { get; }

            /// <summary>
            /// Creates an instance of this response
            /// </summary>
            /// <param name="lat">Latitude of the given address</param>
            /// <param name="lon">Longitude of the given address</param>
            /// <param name="display_name">Display name of the searched address</param>
            /// <param name="address">Additional data about the address</param>
            [JsonConstructor]
            public ReverseGeocodingResponse(double lat, double lon, string display_name, Address address) : base()
            {
                Latitude = lat;
                Longitude = lon;
                DisplayName = display_name;
                Address = address;
                if (Address != null)
                {
                    Address.Latitude = lat;
                    Address.Longitude = lon;
                }
            }
        }

        /// <summary>
        /// Response from the geographic lookup service
        /// </summary>
        private class GeocodingResponse
        {
            /// <summary>
            /// Latitude of the searched address
            /// </summary>
            public double Latitude { get; }

            /// <summary>
            /// Longitude of the searched address
            /// </summary>
            public double Longitude { get; }

            /// <summary>
            /// Creates an instance of this response
            /// </summary>
            /// <param name="lat">Latitude of the given address</param>
            /// <param name="lon">Longitude of the given address</param>
            [JsonConstructor]
            public GeocodingResponse(double lat, double lon) : base()
            {
                Latitude = lat;
                Longitude = lon;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Try getting the user position
        /// </summary>
        /// <returns>Task awaiter</returns>
        public override async Task<GeolocationPosition> TryGetPositionAsync(CancellationToken? token)
        {
            try
            {
                //Try to get the GPS location with several accuracies (some devices doesn't get GPS sync)
                var getHighAccuracy = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best), token.HasValue ? token.Value : CancellationToken.None);
                var getBestAccuracy = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High), token.HasValue ? token.Value : CancellationToken.None);
                var getMediumAccuracy = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium), token.HasValue ? token.Value : CancellationToken.None);
                var getLowAccuracy = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Low), token.HasValue ? token.Value : CancellationToken.None);
                var getLowestAccuracy = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Lowest), token.HasValue ? token.Value : CancellationToken.None);
                try
                {
                    await Task.WhenAll(getHighAccuracy, getBestAccuracy, getMediumAccuracy, getLowAccuracy, getLowestAccuracy);
                }
                catch
                {
                    //Some accuracies may fail while others succeed
                }

                var high = getHighAccuracy.Status == TaskStatus.RanToCompletion ? getHighAccuracy.Result : null;
                var best = getBestAccuracy.Status == TaskStatus.RanToCompletion ? getBestAccuracy.Result : null;
                var medium = getMediumAccuracy.Status == TaskStatus.RanToCompletion ? getMediumAccuracy.Result : null;
                var low = getLowAccuracy.Status == TaskStatus.RanToCompletion ? getLowAccuracy.Result : null;
                var lowest = getLowestAccuracy.Status == TaskStatus.RanToCompletion ? getLowestAccuracy.Result : null;

                //Try to use the best available accuracy
                if (high == null)
                    high = best ?? medium ?? low ?? lowest;

                //Return invalid position if we don't know the device position
                if (high == null)
                    return GeolocationPosition.Unknown;

                //Return the device position
                return new GeolocationPosition(high.Latitude, high.Longitude);
            }
            catch
            {
                return GeolocationPosition.Unknown;
            }
        }

        #endregion
    }
}
