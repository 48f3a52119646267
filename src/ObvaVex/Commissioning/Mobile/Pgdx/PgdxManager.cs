/*
 * Implements BaseHttpManager's section reads and writes against one device, using a fixed ip and
 * token. A read of any number of sections costs one group-values request: the JSON reply is
 * searched for each section by tag name. A write sends one tag per request. Transport failures,
 * non-200 statuses and parsing errors are all reported as false rather than thrown.
 */
using ObvaVex.Commissioning.Mobile.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Pgdx
{

    public class PgdxManager : BaseHttpManager
    {

        #region Data Models

        /// <summary>
        /// These classes mirror the JSON of the group-values reply: { "gs": [ { "tgs": [ { "name":
        /// …, "value": … } ] } ] }.
        /// </summary>
        public class GetParametersValueResponse
        {
            public G[] gs { get; set; }
        }

        public class G
        {
            public Tg[] tgs { get; set; }
        }

        public class Tg
        {
            public string name { get; set; }
            public string code { get; set; }
            public object value { get; set; }
            public int type { get; set; }
            public int quality { get; set; }
            public System.DateTime ts { get; set; }
        }

        #endregion


        #region Fields

        private readonly string ip;
        private readonly string token;

        #endregion


        #region Properties
        protected override int MaxReadCount => int.MaxValue;

        protected override int MaxWriteCount => int.MaxValue;

        protected override int MinPollingDelay => 1000;

        #endregion


        #region Constructors

        /// <summary>
        /// Note the argument order: the token comes first, then the ip.
        /// </summary>
        public PgdxManager(string token, string ip)
        {
            this.token = token;
            this.ip = ip;
        }

        #endregion


        #region Methods

        /// <summary>
        /// A single-section read goes through the same whole-group request as a bulk read.
        /// </summary>
        public async override Task<bool> ReadSection(HttpSection section)
        {
            return await ReadSections(new HttpSection[] { section });
        }

        public async override Task<bool> ReadSections(IEnumerable<HttpSection> sections)
        {
            try
            {
                // The default group is always read, so a section is found only if its tag is in
                // that group.
                using (var response = await PgdxApi.GetParametersValue(ip, token))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var deserializedResponse = JsonConvert.DeserializeObject<GetParametersValueResponse>(content);

                        foreach (var section in sections)
                        {
                            // Only the first group is searched. The name match is exact and
                            // case-sensitive, and if two tags share a name the first one wins.
                            var value = deserializedResponse.gs.FirstOrDefault()?.tgs.FirstOrDefault(t => t.name == section.Name)?.value;
                            // A missing tag, a null value or a value whose text is empty or
                            // whitespace is stored as null. A value of 0 is kept, since its text
                            // is "0".
                            section.Value = string.IsNullOrWhiteSpace(value?.ToString()) ? null : value;
                        }

                        // Returns true as soon as the reply is 200 and parses, even if no section
                        // found a matching tag.
                        return true;
                    }
                }
            }
            catch
            {

            }

            // Reached on any non-200 status, including the 409 that PgdxApi substitutes for
            // transport failures, or on any exception while reading or deserializing.
            return false;
        }

        public async override Task<bool> WriteSection(HttpSection section)
        {
            try
            {
                using (var response = await PgdxApi.SetParameterValue(ip, token, section.Name, section.Value))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The body is read and discarded, so success means only that the status
                        // was 200; the returned value is not inspected.
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                }
            }
            catch
            {

            }

            return false;
        }

        #endregion

    }
}
