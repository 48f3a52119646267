/*
 * Stands in for the missing cpCO web server manager: reads and writes the controller's variables
 * through its CGI pages getvar.csv (name=...&name=... gives one CSV row per variable, columns
 * name,id,desc,type,access,val) and setvar.csv (name=value&...), as the in-app web server's PriberoCGI services serve them.
 */
using CsvHelper;
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.CpcoWeb
{
    /// <summary>
    /// HTTP manager of a cpCO controller's web server
    /// </summary>
    public class CpcoWebManager : BaseHttpManager
    {
        #region Fields

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string ip;

        #endregion

        #region Properties

        protected override int MaxReadCount => 50;

        protected override int MaxWriteCount => 8;

        protected override int MinPollingDelay => 1000;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the manager of the web server at <paramref name="ip"/> (host, optionally with the port)
        /// </summary>
        public CpcoWebManager(string ip)
        {
            this.ip = ip;
        }

        #endregion

        #region Methods

        public override Task<bool> ReadSection(HttpSection section)
        {
            return ReadSections(new HttpSection[] { section });
        }

        public async override Task<bool> ReadSections(IEnumerable<HttpSection> sections)
        {
            List<HttpSection> list = sections.ToList();
            string query = string.Join("&", list.Select(s => "name=" + Uri.EscapeDataString(s.Name)));
            try
            {
                using (HttpResponseMessage response = await client.GetAsync($"http://{ip}/getvar.csv?{query}"))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }

                    Dictionary<string, string> values = ParseValues(await response.Content.ReadAsStringAsync());
                    foreach (HttpSection section in list)
                    {
                        section.Value = values.TryGetValue(section.Name, out string value) ? value : null;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async override Task<bool> WriteSection(HttpSection section)
        {
            string body = Uri.EscapeDataString(section.Name) + "=" + Uri.EscapeDataString(Convert.ToString(section.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty);
            try
            {
                using (HttpResponseMessage response = await client.PostAsync($"http://{ip}/setvar.csv", new StringContent(body)))
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the name and val columns of a getvar.csv answer
        /// </summary>
        private static Dictionary<string, string> ParseValues(string csvText)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            using (StringReader reader = new StringReader(csvText))
            using (CsvReader csv = new CsvReader(reader, CsvUtils.GetDefaultConfiguration()))
            {
                if (!csv.Read() || !csv.ReadHeader())
                {
                    return values;
                }
                while (csv.Read())
                {
                    values[csv.GetField("name")] = csv.GetField("val");
                }
            }
            return values;
        }

        #endregion
    }
}
