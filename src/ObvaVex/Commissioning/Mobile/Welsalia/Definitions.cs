/*
 * Defines the shapes that JSON replies from the cloud service are read into: a token, a user, a
 * generic list wrapper, and plant, device, model and metric records. Each type is filled through a
 * constructor marked for Newtonsoft.Json, which matches JSON field names to constructor parameter
 * names without regard to case. That means the parameter's spelling, not the property's, decides
 * which JSON field a value comes from. CustomResponse<T> wraps arrays of the other types when a
 * reply lists several items.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    #region  Token

    public class TokenResponse
    {
        public string Token { get; }

        /// <summary>
        /// Newtonsoft binds the JSON field "jwt" to this parameter, so the token is exposed as
        /// Token even though the reply names it differently.
        /// </summary>
        [JsonConstructor]
        public TokenResponse(string jwt)
        {
            Token = jwt;
        }
    }

    #endregion

    #region Users

    public class UserResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Langs { get; set; }
        public int Profile { get; set; }
        public string[] Group { get; set; }
        public object Groupview { get; set; }
        public Dictionary<string, string[]> Profiles { get; set; }

        /// <summary>
        /// None of the values are checked, so an absent JSON field leaves a null, and Profile
        /// becomes 0.
        /// </summary>
        [JsonConstructor]
        public UserResponse(string id, string name, string surname, string langs, int profile, string[] group, object groupview, Dictionary<string, string[]> profiles)
        {
            Id = id;
            Name = name;
            Surname = surname;
            Langs = langs;
            Profile = profile;
            Group = group;
            Groupview = groupview;
            Profiles = profiles;
        }
    }

    #endregion

    #region  Generic

    public class CustomResponse<T>
    {
        public int Size { get; }

        public T[] Resources { get; }


        [JsonConstructor]
        public CustomResponse(int size, T[] resources)
        {
            Size = size;
            // A missing or null resources field becomes an empty array, so callers can loop
            // without a null check. Size is kept as sent and need not equal Resources.Length.
            Resources = resources ?? (new T[] { });
        }
    }

    #endregion

    #region  Tera

    #region  Plant

    public class Plant
    {
        public string ID { get; }

        public Dictionary<string, string> Descriptions { get; }

        public string TimeZone { get; }
        public double? Latitude { get; }
        public double? Longitude { get; }


        /// <summary>
        /// The JSON field "descr" fills Descriptions. Latitude and longitude stay null when absent
        /// rather than defaulting to 0.
        /// </summary>
        [JsonConstructor]
        public Plant(Dictionary<string, string> descr, string timezone, double? latitude, double? longitude, string id)
        {
            ID = id;
            Descriptions = descr;
            TimeZone = timezone;
            Latitude = latitude;
            Longitude = longitude;
        }
    }


    public class SimplePlant
    {
        public string Code { get; }

        [JsonConstructor]
        public SimplePlant(string code)
        {
            Code = code;
        }
    }

    #endregion

    #region  Device

    public class Device
    {
        public Dictionary<string, string> Descriptions { get; }
        public string SerialAddress { get; }
        public string ID { get; }
        public bool IsPco { get; }

        public bool ConnectionStatus { get; }

        public string OemId { get; }
        public string OvOemId { get; }
        public string MachineCode { get; }
        public string OvMachineCode { get; }

        /// <summary>
        /// Parameter names carry the snake_case JSON field names, such as "serial_address" and
        /// "mac_code", and that is how those values reach the differently named properties. Missing
        /// bools read as false.
        /// </summary>
        [JsonConstructor]
        public Device(string id, Dictionary<string, string> descr, string serial_address, bool connection_status, bool is_pco, string oem_id, string ov_oem_id, string mac_code, string ov_mac_code)
        {
            ID = id;
            Descriptions = descr;
            SerialAddress = serial_address;
            ConnectionStatus = connection_status;
            IsPco = is_pco;

            OemId = oem_id;
            OvOemId = ov_oem_id;
            MachineCode = mac_code;
            OvMachineCode = ov_mac_code;
        }
    }

    #endregion

    #region  Simple Device

    public class SimpleDevice
    {
        public UInt64 ID { get; set; }
        public string Name { get; set; }
        public string Tenant { get; set; }
        public DateTime? Latest_insert { get; set; }

        /// <summary>
        /// Latest_insert is null when the reply has no timestamp. ID is an unsigned 64-bit value,
        /// the same type the API methods put into device URLs.
        /// </summary>
        [JsonConstructor]
        public SimpleDevice(UInt64 id, string name, string tenant, DateTime? latest_insert)
        {
            ID = id;
            Name = name;
            Tenant = tenant;
            Latest_insert = latest_insert;
        }
    }

    #endregion

    #region  Model

    public class Model
    {
        /// <summary>
        /// Unlike every other property here, ID has a public setter, so code outside the
        /// constructor can replace it after deserialization.
        /// </summary>
        public string ID { get; set; }
        public string Code { get; }

        public bool IsMain { get; }

        public Dictionary<string, string> Descriptions { get; }

        [JsonConstructor]
        public Model(string id, string code, bool ismain, Dictionary<string, string> descr)
        {
            ID = id;
            Code = code;
            IsMain = ismain;
            Descriptions = descr;
        }
    }

    #endregion

    #region  Metric

    public class Metric
    {
        public string ID { get; }
        public bool IsDeprecated { get; }

        public string UM { get; }
        public bool IsAlarm { get; }
        public DType Type { get; }
        public double? Max { get; }
        public double? Min { get; }
        public int? Decimals { get; }
        public bool ReadOnly { get; }
        public Dictionary<string, string> Descriptions { get; }

        [JsonConstructor]
        public Metric(string id, bool isdeprecated, string um, bool isalarm, DType type, double? max, double? min, int? decimals, bool? iswriteable, Dictionary<string, string> descr)
        {
            ID = id;
            IsDeprecated = isdeprecated;
            UM = um;
            IsAlarm = isalarm;
            Type = type;
            Max = max;
            Min = min;
            Decimals = decimals;
            // The reply states whether a metric is writable, while the property states the
            // opposite. iswriteable true gives ReadOnly false, and false gives true. A missing
            // value counts as writable, so ReadOnly is false.
            ReadOnly = !(iswriteable ?? true);
            Descriptions = descr;
        }
    }

    #endregion

    #endregion
}
