/*
 * Persists a string key-value store, and subclasses decide the storage format through Serialize
 * and Deserialize. Values are encrypted with a random password kept in the store itself. Keys are
 * encrypted with a fixed key when written out. Every change saves at once unless BeginEdit and
 * EndEdit bracket it; then one save happens when the outermost EndEdit runs. Errors during load
 * and save are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using ObvaVex.Utils;

namespace ObvaVex.Components.Services
{
    public abstract class BaseRegistryService : IRegistryService
    {
        #region IRegistryService Members

        public void BeginEdit()
        {
            // Calls nest. Saving resumes only when every BeginEdit has been matched by an EndEdit.
            stopCount++;
        }

        public void EndEdit()
        {
            stopCount--;
            // Saves once for the whole batch, and only if a change was recorded inside it.
            if ((stopCount == 0) && modified)
            {
                modified = false;
                Save();
            }
        }

        public IEnumerable<string> GetKeys()
        {
            // The list includes the internal password entry once it has been created.
            return values.Keys;
        }

        public bool TryGetValue<T>(string key, out T value, T defaultValue = default(T))
        {
            // Falls back to defaultValue and returns false when the key is absent or its value
            // cannot be decrypted or converted.
            return TryGetValue(key, Password, out value, defaultValue);
        }

        public bool TrySetValue<T>(string key, T value)
        {
            // Null is refused, and any stored entry is left as it is.
            if (value == null)
                return false;
            if (TrySetValue(key, Password, value))
            {
                // Outside an edit bracket the change is saved right away. Inside one, the store is
                // only marked as modified.
                if (stopCount == 0)
                    Save();
                else
                    modified = true;
                return true;
            }
            return false;
        }

        public bool Remove(string key)
        {
            if (values.Remove(key))
            {
                if (stopCount == 0)
                    Save();
                else
                    modified = true;
                return true;
            }
            return false;
        }

        public int RemoveMultiple(IEnumerable<string> keys)
        {
            BeginEdit();
            int count = 0;
            // Returns how many of the given keys existed and were removed. Unknown keys are
            // ignored.
            keys.ForEach(k => { if (values.Remove(k)) { count++; modified = true; } });
            EndEdit();
            return count;
        }

        #endregion

        #region Attributes

        private const string PasswordKey = @"PASSWORD_KEY_PLACEHOLDER";
        /// <summary>
        /// Maps each decrypted key to its still-encrypted value. The password entry lives here too.
        /// </summary>
        Dictionary<string, string> values;
        /// <summary>
        /// Depth of nested BeginEdit calls.
        /// </summary>
        int stopCount;
        /// <summary>
        /// Set when a change was deferred inside an edit bracket.
        /// </summary>
        bool modified;

        #endregion

        #region Constructors

        public BaseRegistryService()
        {
            // Loads in the constructor, so a subclass's Deserialize runs before the subclass
            // constructor body and cannot rely on fields that body sets.
            Load();
        }

        #endregion

        #region Helpers

        private string Password
        {
            get
            {
                // Generated on first use and stored like any other entry, so the next save writes
                // it out and a later load reuses it.
                if (!values.TryGetValue(PasswordKey, out string password))
                {
                    password = CryptographyUtils.GenerateRandomPassword(16);
                    values.Add(PasswordKey, password);
                }
                return password;
            }
        }

        protected abstract RegistryData Deserialize();

        protected abstract void Serialize(RegistryData data);

        private void Load()
        {
            try
            {
                // Starts from an empty dictionary, so a missing or failed load leaves an empty
                // store rather than a null one. Entries read before a failure stay.
                values = new Dictionary<string, string>();
                RegistryData data = Deserialize();
                if (data == null)
                    return;
                foreach (RegistryItem item in data.Items)
                {
                    // Only keys are decrypted on load; values stay encrypted in memory until they
                    // are read. A duplicate key makes Add throw, which ends the load with the
                    // entries read so far.
                    string key = CryptographyUtils.AesDecrypt(item.Key, PasswordKey);
                    values.Add(key, item.Value);
                }
            }
            catch { }
        }

        private void Save()
        {
            try
            {
                List<RegistryItem> items = new List<RegistryItem>();
                foreach (KeyValuePair<string, string> item in values)
                {
                    // Keys use the fixed key, so they can be read back before the stored password
                    // is known.
                    string key = CryptographyUtils.AesEncrypt(item.Key, PasswordKey);
                    items.Add(new RegistryItem(key, item.Value));
                }
                RegistryData data = new RegistryData() { Items = items.ToArray() };
                Serialize(data);
            }
            catch { }
        }

        private bool TryGetValue<T>(string key, string password, out T value, T defaultValue = default(T))
        {
            try
            {
                if (values.TryGetValue(key, out string text))
                {
                    string val = CryptographyUtils.AesDecrypt(text, password);
                    // Nullable targets are converted to their underlying type. For example, with
                    // int? the text "42" becomes 42 through Convert.ChangeType.
                    Type underType = Nullable.GetUnderlyingType(typeof(T));
                    if (underType != null)
                        value = (T)Convert.ChangeType(val, underType);
                    else
                        value = val.ChangeType<T>();
                    return true;
                }
            }
            catch { }
            value = defaultValue;
            return false;
        }

        private bool TrySetValue<T>(string key, string password, T value)
        {
            try
            {
                string val1 = value.ChangeType<string>();
                string val2 = CryptographyUtils.AesEncrypt(val1, password);
                // Returns true only for a new key or a changed encrypted text, so storing
                // identical ciphertext does not trigger a save.
                if (val2 != null)
                {
                    if (!values.TryGetValue(key, out string val))
                    {
                        values[key] = val2;
                        return true;
                    }
                    else if (val != val2)
                    {
                        values[key] = val2;
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        #endregion
    }
    /// <summary>
    /// XML root. Each entry is an Item element with the encrypted key as an attribute and the value
    /// as element text.
    /// </summary>
    [XmlRoot("Registry")]
    public class RegistryData
    {
        #region Properties

        [XmlElement("Item")]
        public RegistryItem[] Items { get; set; } = new RegistryItem[0];

        #endregion
    }
    public class RegistryItem
    {
        #region Properties

        [XmlAttribute]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }

        #endregion

        #region Constructors

        public RegistryItem()
        {
        }

        public RegistryItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }
}
