/*
 * Holds a postal address with optional coordinates. Newtonsoft.Json builds it through the
 * attributed constructor by matching JSON properties to parameter names, and the coordinates stay
 * settable afterwards.
 */
namespace ObvaVex.Services
{
    using Newtonsoft.Json;

    public class Address
    {
        public string Road { get; }
        public string Village { get; }

        public string County { get; }
        public string State { get; }

        public string Postcode { get; }
        public string Country { get; }

        public string Country_code { get; }
        
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        [JsonConstructor]
        public Address(string road, string village, string county, string state, string postcode, string country, string country_code)
        {
            Road = road;
            Village = village;
            County = county;
            State = state;
            Postcode = postcode;
            Country = country;
            Country_code = country_code;
        }


        public Address()
        {

        }

        /// <summary>
        /// Joins six parts with commas and skips none, so null parts leave empty slots: only Road
        /// "A" and Country "B" give "A, , , , , B". The country code and the coordinates are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return Road + ", " + Village + ", " + County + ", " + State + ", " + Postcode + ", " + Country;
        }
    }
}
