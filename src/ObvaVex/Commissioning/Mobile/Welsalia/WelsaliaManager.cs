/*
 * Reads and writes one device's named metrics through WelsaliaAPI, sending the token, tenant,
 * plant and device from the constructor with every call. ReadSections fetches all the names in one
 * GetValues call, ReadSection uses GetMetric for a single name, and WriteSection sends a value
 * with PatchMetric. Each returns false for any status other than 200 and for any exception, so
 * callers get no error detail.
 */
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    public class WelsaliaManager : BaseHttpManager
    {

        /// <summary>
        /// These four values identify the caller and the target path; they are fixed at
        /// construction and passed to each API call.
        /// </summary>
        private readonly string token;

        private readonly string tenant;

        private readonly string plant;

        private readonly string device;

        protected override int MaxReadCount => 50;

        protected override int MaxWriteCount => 8;

        protected override int MinPollingDelay => 500;

        public WelsaliaManager(string token, string tenant, string plant, string device)
        {
            this.token = token;
            this.tenant = tenant;
            this.plant = plant;
            this.device = device;
        }

        #region Nested private classes

        /// <summary>
        /// Body of a single-metric response; Newtonsoft.Json fills the get-only Value through the
        /// JsonConstructor by matching the parameter name to the JSON property, ignoring case.
        /// </summary>
        private class MetricsResponse
        {
            public object Value { get; }

            [JsonConstructor]
            public MetricsResponse(object value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Body of a batch response; its metrics array is filled through the constructor in the
        /// same way.
        /// </summary>
        private class ValuesResponse
        {
            public Metric[] Metrics { get; }

            [JsonConstructor]
            public ValuesResponse(Metric[] metrics)
            {
                Metrics = metrics;
            }
        }

        /// <summary>
        /// One entry of a batch response; its Code is matched against section names when values are
        /// copied.
        /// </summary>
        private class Metric
        {
            public string Code { get; }
            public object Value { get; }

            [JsonConstructor]
            public Metric(object value, string code)
            {
                Value = value;
                Code = code;
            }
        }

        #endregion

        public override async Task<bool> ReadSections(IEnumerable<HttpSection> sections)
        {
            try
            {
                // Sends every section name in a single request; the metrics that come back are
                // matched to sections by name below.
                using (var response = await WelsaliaAPI.GetValues(token, tenant, plant, device, sections.Select(s => s.Name).ToArray()))
                {
                    // Any status other than 200 counts as a failure, including other 2xx codes.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }

                    var mr = JsonConvert.DeserializeObject<ValuesResponse>(await response.Content.ReadAsStringAsync());

                    // For each metric, First picks the first section with that Name, so duplicate
                    // names get only one update; a Code with no matching section throws, and the
                    // catch reports that as false.
                    mr.Metrics.ForEach((v) =>
                        sections.First(s => s.Name == v.Code).Value = v.Value
                    );

                    return true;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public override async Task<bool> ReadSection(HttpSection section)
        {
            try
            {
                using (var response = await WelsaliaAPI.GetMetric(token, tenant, plant, device, section.Name))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }

                    var mr = JsonConvert.DeserializeObject<MetricsResponse>(await response.Content.ReadAsStringAsync());

                    // A missing or JSON null value counts as a failure and leaves the section's
                    // previous value in place.
                    if (mr.Value != null)
                    {
                        section.Value = mr.Value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public override async Task<bool> WriteSection(HttpSection section)
        {
            try
            {
                // Success depends only on the HTTP status; the response body is never read.
                using (var response = await WelsaliaAPI.PatchMetric(token, tenant, plant, device, section.Name, section.Value))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
