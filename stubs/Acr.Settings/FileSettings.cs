// Stand-in for the platform preferences behind Acr.Settings: a JSON file under the app's data
// folder, one entry per key holding the value's JSON text.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Acr.Settings
{
    public class FileSettings : ISettings
    {
        readonly object sync = new object();
        readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Acr.Settings", "settings.json");

        public T Get<T>(string key, T defaultValue = default(T))
        {
            lock (sync)
            {
                return Read().TryGetValue(key, out string json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (sync)
            {
                var values = Read();
                values[key] = JsonConvert.SerializeObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(values));
            }
        }

        Dictionary<string, string> Read()
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
    }
}
