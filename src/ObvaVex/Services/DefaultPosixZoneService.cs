/*
 * Maps a .NET time zone id to a POSIX TZ string read from a text resource embedded in this
 * assembly. The table is loaded on the first lookup into a dictionary that subclasses can also
 * fill, and an id that is not in the table yields null.
 */
namespace ObvaVex.Services
{
    using ObvaVex.Utils;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    public class DefaultPosixZoneService : IPosixZoneService
    {
        protected readonly IDictionary<string, PosixZoneInfo> posixZoneInfos = new Dictionary<string, PosixZoneInfo>();

        private const string ZONE_INFO_POSIX_RESOURCE_NAME = "zoneinfo_posix_list.txt";

        public virtual string GetPosixString(TimeZoneInfo timeZoneInfo)
        {
            // An empty table, including one whose resource held no entries, triggers a load on
            // every call. Running LoadPosixZoneInfo on a filled table throws at the first
            // duplicate key.
            if (posixZoneInfos.Count == 0)
            {
                LoadPosixZoneInfo();
            }

            if (posixZoneInfos.TryGetValue(timeZoneInfo.Id, out PosixZoneInfo posixZoneInfo))
            {
                return posixZoneInfo.Posix;
            }

            return null;
        }

        public void LoadPosixZoneInfo()
        {
            var objAssemblyResources = Assembly.GetExecutingAssembly();
            string resourcePath = AssemblyUtils.GetResourcePath(objAssemblyResources, ZONE_INFO_POSIX_RESOURCE_NAME);
            if (resourcePath == null)
            {
                throw new ArgumentNullException("zoneInfoResourceName");
            }

            using (Stream stream = objAssemblyResources.GetManifestResourceStream(resourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();
                    // Each non-comment line must be at least two characters long. After those two
                    // characters are dropped, the zone id and the POSIX string must be separated
                    // by a single whitespace character, because Split() yields empty entries for
                    // runs of whitespace.
                    if (!line.StartsWith("#"))
                    {
                        line = line.Substring(2, line.Length - 2);
                        string[] data = line.Split();
                        string zone = data[0];
                        string posix = data[1];
                        posixZoneInfos.Add(zone, new PosixZoneInfo(zone, posix));
                    }
                }
            }
        }
    }
}
