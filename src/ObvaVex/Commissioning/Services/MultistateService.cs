using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ObvaVex.Commissioning.Services
{
    /// <summary>
    /// Service that gives the state texts of the multistate variables, read from the multistate folder of the workspace:
    /// vars.csv (variable;enum), enums.csv (enum;value;label) and descr*.csv (label;text, one file per language).
    /// </summary>
    public class MultistateService
    {
        #region Constants

        private const string ASSOCIATION_FILE_NAME = "vars";
        private const string DEFINITION_FILE_NAME = "enums";
        private const string FILE_EXTENSION = ".csv";
        private const string LABEL_FILES_SEARCH_PATTERN = "descr*.csv";
        private const string DEFAULT_LANGUAGE = "en-US";
        private const char SEPARATOR = ';';

        #endregion

        #region Attributes

        private readonly Dictionary<string, string> variableEnums = new Dictionary<string, string>();

        private readonly Dictionary<string, List<(string Value, string Text)>> enumStates = new Dictionary<string, List<(string Value, string Text)>>();

        #endregion

        #region Public Methods

        /// <summary>Loads the multistate definitions of a workspace</summary>
        /// <param name="folder">Multistate folder of the workspace</param>
        public void Load(string folder)
        {
            Unload();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;

            var labels = new Dictionary<string, string>();
            var labelFile = GetLabelFile(folder);
            if (labelFile != null)
            {
                foreach (var fields in ReadRows(labelFile, 2))
                {
                    labels[fields[0]] = fields[1];
                }
            }

            foreach (var fields in ReadRows(PathUtils.Combine(folder, DEFINITION_FILE_NAME + FILE_EXTENSION), 3))
            {
                if (!enumStates.TryGetValue(fields[0], out var states))
                {
                    states = new List<(string Value, string Text)>();
                    enumStates.Add(fields[0], states);
                }
                states.Add((fields[1], labels.TryGetValue(fields[2], out var text) ? text : fields[2]));
            }

            foreach (var fields in ReadRows(PathUtils.Combine(folder, ASSOCIATION_FILE_NAME + FILE_EXTENSION), 2))
            {
                variableEnums[fields[0]] = fields[1];
            }
        }

        /// <summary>Forgets the loaded multistate definitions</summary>
        public void Unload()
        {
            variableEnums.Clear();
            enumStates.Clear();
        }

        /// <summary>Tells whether a variable is a multistate one</summary>
        /// <param name="varName">Variable name</param>
        public bool HasMultistate(string varName)
        {
            return GetStates(varName) != null;
        }

        /// <summary>Gets the state texts of a variable, in the order of the definition</summary>
        /// <param name="varName">Variable name</param>
        public IEnumerable<string> GetEnumValues(string varName)
        {
            return GetStates(varName)?.Select(state => state.Text) ?? Enumerable.Empty<string>();
        }

        /// <summary>Gets the value of a state text; the text itself when the variable has no such state</summary>
        /// <param name="varName">Variable name</param>
        /// <param name="enumText">State text</param>
        public string GetValueFromEnum(string varName, string enumText)
        {
            return GetStates(varName)?.FirstOrDefault(state => state.Text == enumText).Value ?? enumText;
        }

        /// <summary>Gets the state text of a value; the value itself when the variable has no such state</summary>
        /// <param name="varName">Variable name</param>
        /// <param name="value">Value as text</param>
        /// <param name="dataKind">Data kind of the variable, used to compare the values</param>
        public string GetEnumFromValue(string varName, string value, DataKind dataKind)
        {
            var states = GetStates(varName);
            if (states == null) return value;

            bool parsed = string.IsNullOrEmpty(DataTypeConverter.TryParseValue(value, dataKind, out ValueUnion valueUnion));
            foreach (var state in states)
            {
                bool match = parsed && string.IsNullOrEmpty(DataTypeConverter.TryParseValue(state.Value, dataKind, out ValueUnion stateUnion))
                    ? stateUnion.Equals(valueUnion)
                    : state.Value == value;
                if (match) return state.Text;
            }
            return value;
        }

        #endregion

        #region Private Methods

        private List<(string Value, string Text)> GetStates(string varName)
        {
            if (varName == null || !variableEnums.TryGetValue(varName, out var enumName)) return null;
            return enumStates.TryGetValue(enumName, out var states) ? states : null;
        }

        private static string GetLabelFile(string folder)
        {
            var files = Directory.GetFiles(folder, LABEL_FILES_SEARCH_PATTERN, SearchOption.TopDirectoryOnly);
            return files.FirstOrDefault(f => Path.GetFileName(f).Contains(CultureInfo.CurrentUICulture.Name))
                ?? files.FirstOrDefault(f => Path.GetFileName(f).Contains(DEFAULT_LANGUAGE))
                ?? files.FirstOrDefault();
        }

        private static IEnumerable<string[]> ReadRows(string filePath, int fieldCount)
        {
            if (!File.Exists(filePath)) return Enumerable.Empty<string[]>();
            return File.ReadAllLines(filePath)
                .Select(line => line.Split(SEPARATOR))
                .Where(fields => fields.Length >= fieldCount);
        }

        #endregion
    }
}
