using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObvaVex.Collections;

namespace ObvaVex.Utils
{
    /// <summary>
    /// INI file
    /// </summary>
    public class INIFile : ICloneable
    {
        /// <summary>
        /// Sections list
        /// </summary>
        public IEnumerable<string> Sections => sections.Keys.ToList();

        /// <summary>
        /// Source
        /// </summary>
        public IDictionary<string, TupleList<string, string>> Source => sections;

        /// <summary>
        /// Encoding
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return encoding;
            }
            set
            {
                encoding = value ?? encoding;
            }
        }

        /// <summary>
        /// Gets fields of the section
        /// </summary>
        /// <param name="section">Section name</param>
        public IEnumerable<Tuple<string, string>> this[string section]
        {
            get
            {
                if (sections.TryGetValue(section, out TupleList<string, string> fields))
                {
                    return fields;
                }
                return Enumerable.Empty<Tuple<string, string>>();
            }
        }


        /// <summary>
        /// File path
        /// </summary>
        public string Path { get; set; }

        #region Variables
        /// <summary>
        /// Sections list
        /// </summary>
        private readonly IDictionary<string, TupleList<string, string>> sections = new Dictionary<string, TupleList<string, string>>();

        /// <summary>
        /// Encoding
        /// </summary>
        private Encoding encoding = Encoding.ASCII;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">INI file path</param>
        public INIFile(string path = null)
        {
            Path = path;

            // load path
            Load(path);
        }
        #endregion

        #region Sections
        /// <summary>
        /// Adds new section
        /// </summary>
        /// <param name="section">Section name</param>
        public void Add(string section)
        {
            if (!sections.TryGetValue(section, out TupleList<string, string> currentSection))
            {
                currentSection = new TupleList<string, string>();
                sections.Add(section, currentSection);
            }
        }

        /// <summary>
        /// Adds new field (alias of SetField)
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        /// <param name="value">Field value</param>
        public void Add(string section, string field, string value)
        {
            SetField(section, field, value);
        }

        /// <summary>
        /// Removes the section
        /// </summary>
        /// <param name="section">Section name</param>
        public void Remove(string section)
        {
            sections.Remove(section);
        }

        /// <summary>
        /// Removes the field
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        public void Remove(string section, string field)
        {
            if (!sections.TryGetValue(section, out TupleList<string, string> currentSection))
            {
                return;
            }
            Tuple<string, string> currentField = currentSection.FirstOrDefault(item => item.Item1.Equals(field));
            if (currentField != null)
            {
                currentSection.Remove(currentField);
            }
        }

        /// <summary>
        /// Checks the section existance
        /// </summary>
        /// <param name="section">Section name</param>
        public bool SectionExists(string section)
        {
            return sections.ContainsKey(section);
        }

        /// <summary>
        /// Checks the field existance
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        public bool FieldExists(string section, string field)
        {
            return GetTuple(section, field) != null;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Gets the field value code
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        /// <returns></returns>
        private string GetField(string section, string field)
        {
            var tuple = GetTuple(section, field);
            if (tuple != null)
            {
                return tuple.Item2;
            }
            return null;
        }
        /// <summary>
        /// Gets the field value
        /// </summary>
        /// <typeparam name="T">The type of the return value</typeparam>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        /// <param name="defaultValue">Default value if the field not found</param>
        /// <returns></returns>
        public T GetField<T>(string section, string field, T defaultValue = default(T))
        {
            string value = GetField(section, field);
            if (value == null)
            {
                return defaultValue;
            }
            else
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>
        /// Gets fields
        /// </summary>
        /// <param name="section">Section name</param>
        public IEnumerable<string> GetFields(string section)
        {
            return sections[section].Select(f => f.Item1);
        }

        /// <summary>
        /// Sets the field value
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        /// <param name="value">Field value</param>
        public void SetField(string section, string field, object value)
        {
            // add section
            if (!sections.TryGetValue(section, out TupleList<string, string> currentSection))
            {
                currentSection = new TupleList<string, string>();
                sections.Add(section, currentSection);
            }

            // current value
            string currentValue = Convert.ToString(value);
            // update
            Tuple<string, string> currentField = currentSection.FirstOrDefault(item => item.Item1.Equals(field));
            if (currentField != null)
            {
                currentSection[currentSection.IndexOf(currentField)] = new Tuple<string, string>(field, currentValue);
            }
            // add
            else
            {
                currentSection.Add(field, currentValue);
            }
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Loads the INI file from the defined path
        /// </summary>
        /// <param name="filePath">INI file path</param>
        public void Load(string filePath)
        {
            // if the file not exists return success
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
            {
                return;
            }
            // read all lines from the file
            LoadFromString(System.IO.File.ReadAllLines(filePath));
        }

        /// <summary>
        /// Loads the INI file from byte
        /// </summary>
        /// <param name="iniBinary">INI file binary</param>
        public void Load(byte[] iniBinary)
        {
            string iniString = encoding.GetString(iniBinary);
            var lines = iniString.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            LoadFromString(lines);
        }

        /// <summary>
        /// Loads the INI file from string
        /// </summary>
        /// <param name="lines">INI file lines</param>
        public void LoadFromString(string[] lines)
        {
            string currentSection = string.Empty;
            foreach (var fullLine in lines)
            {
                // trim the input string
                var line = fullLine.Trim();
                if (line.Equals(string.Empty) || line.StartsWith(";"))
                {
                    continue;
                }
                // detect section
                else if (line.StartsWith("["))
                {
                    // update current section
                    currentSection = line.TrimStart('[').TrimEnd(']');
                    continue;
                }

                string[] data = line.Split(new[] { '=' }, 2);
                for (int i = 0; i < data.Count(); i++)
                {
                    data[i] = data[i].Trim();
                }
                string field = string.Empty;
                string value = string.Empty;
                if (data.Length > 0) field = data[0];
                if (data.Length > 1) value = data[1];

                // update value
                SetField(currentSection, field, value);
            }
        }

        /// <summary>
        /// Save the INI File
        /// </summary>
        /// <param name="filePath">INI file path</param>
        public void Save(string filePath = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = this.Path;
            }
            string content = GetString();
            FileUtils.WriteAllText(filePath, content, encoding);
        }

        /// <summary>
        /// Gets binary
        /// </summary>
        public byte[] GetByte()
        {
            string content = GetString();
            return encoding.GetBytes(content);
        }

        /// <summary>
        /// Gets string
        /// </summary>
        public string GetString()
        {
            StringBuilder content = new StringBuilder();

            foreach (var section in sections.OrderBy(item => item.Key))
            {
                content.AppendFormat("[{0}]", section.Key);
                content.AppendLine();
                foreach (var field in section.Value)
                {
                    content.AppendFormat("{0}={1}", field.Item1, field.Item2);
                    content.AppendLine();
                }
            }

            return content.ToString();
        }
        #endregion

        #region Common
        /// <summary>
        /// Clones the object
        /// </summary>
        /// <returns></returns>
        public INIFile Clone()
        {
            INIFile instance = new INIFile() { Encoding = Encoding };
            // add all sections
            foreach (var section in sections)
            {
                instance.Add(section.Key);
                // add fields
                foreach (var field in section.Value)
                {
                    instance.SetField(section.Key, field.Item1, field.Item2);
                }
            }
            return instance;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// String representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetString();
        }
        #endregion

        #region Private
        /// <summary>
        /// Gets the field value code
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="field">Field name</param>
        /// <returns></returns>
        private Tuple<string, string> GetTuple(string section, string field)
        {
            if (!sections.TryGetValue(section, out TupleList<string, string> currentSection))
            {
                return null;
            }
            return currentSection.FirstOrDefault(item => item.Item1.Equals(field));
        }
        #endregion
    }
}
