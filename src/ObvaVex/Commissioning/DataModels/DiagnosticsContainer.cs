using ObvaVex.Utils;
using CsvHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Components.Resources;
using ObvaVex.Commissioning.Resources;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>
    /// Contains a list of diagnostic information.
    /// Containers can be optionally exported.
    /// </summary>
    public class DiagnosticsContainer : IEnumerable<Diagnostic>
    {
        /// <summary>
        /// Occurs whenever an message was added.
        /// </summary>
        public event EventHandler<Diagnostic> ItemAdded;
        private void OnItemAdded(Diagnostic diagnostic) => ItemAdded?.Invoke(this, diagnostic);

        private readonly List<Diagnostic> diagnostics = new List<Diagnostic>();
        private string prefix = string.Empty;

        /// <summary>
        /// Warning and error messages.
        /// </summary>
        public Diagnostic[] Issues => diagnostics.Where(item => item.Type == DiagnosticType.Warning || item.Type == DiagnosticType.Error).ToArray();
        /// <summary>
        /// True if container contains errors.
        /// </summary>
        public bool HasErrors => diagnostics.Any(d => d.Type == DiagnosticType.Error);
        /// <summary>
        /// True if container contains warnings.
        /// </summary>
        public bool HasWarnings => diagnostics.Any(d => d.Type == DiagnosticType.Warning);
        /// <summary>
        /// True if container contains errors or warnings.
        /// </summary>
        public bool HasErrorsOrWarnings => diagnostics.Any(d => d.Type == DiagnosticType.Error || d.Type == DiagnosticType.Warning);

        #region Interface implementation
        public IEnumerator<Diagnostic> GetEnumerator() => diagnostics.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => diagnostics.GetEnumerator();
        #endregion

        /// <summary>
        /// Adds a string to all new messages as a prefix.
        /// </summary>
        /// <param name="description">String in Unicode format.</param>
        public void AddPrefix(string description)
        {
            prefix += description;
        }

        /// <summary>
        /// Add a new message.
        /// </summary>
        /// <param name="description">String in Unicode format message.</param>
        /// <param name="parName">String in Unicode format indicating the parameter name.</param>
        /// <param name="oldValue">String in Unicode format indicating the old parameter value.</param>
        /// <param name="newValue">String in Unicode format indicating the new parameter value.</param>
        public void AddMessage(string description, string parName = null, string oldValue = null, string newValue = null)
        {
            AddDiagnostic(DiagnosticType.Message, description, parName, oldValue, newValue);
        }
        /// <summary>
        /// Add a new warning.
        /// </summary>
        /// <param name="description">String in Unicode format message.</param>
        /// <param name="parName">String in Unicode format indicating the parameter name.</param>
        /// <param name="oldValue">String in Unicode format indicating the old parameter value.</param>
        /// <param name="newValue">String in Unicode format indicating the new parameter value.</param>
        public void AddWarning(string description, string parName = null, string oldValue = null, string newValue = null)
        {
            AddDiagnostic(DiagnosticType.Warning, description, parName, oldValue, newValue);
        }
        /// <summary>
        /// Add a new error.
        /// </summary>
        /// <param name="description">String in Unicode format message.</param>
        /// <param name="parName">String in Unicode format indicating the parameter name.</param>
        /// <param name="oldValue">String in Unicode format indicating the old parameter value.</param>
        /// <param name="newValue">String in Unicode format indicating the new parameter value.</param>
        public void AddError(string description, string parName = null, string oldValue = null, string newValue = null)
        {
            AddDiagnostic(DiagnosticType.Error, description, parName, oldValue, newValue);
        }

        /// <summary>
        /// Removes a diagnostic.
        /// </summary>
        /// <param name="item">Diagnostic to remove.</param>
        public void RemoveDiagnostic(Diagnostic item)
        {
            diagnostics.Remove(item);
        }
        /// <summary>
        /// Clears container.
        /// </summary>
        public void Clear()
        {
            diagnostics.Clear();
        }

        private void AddDiagnostic(DiagnosticType type, string description, string parName = null, string oldValue = null, string newValue = null)
        {
            var diagnostic = new Diagnostic(type, prefix + description, parName, oldValue, newValue);
            diagnostics.Add(diagnostic);
            OnItemAdded(diagnostic);
            prefix = String.Empty;
        }

        /// <summary>
        /// Save log file.
        /// </summary>
        /// <param name="path">Filename. .csv file.</param>
        /// <param name="header">Text for an optional header.</param>
        public void Save(string path, string header = null)
        {
            if (diagnostics.Count == 0)
                return;
            DirectoryUtils.CreateDirIfNeeded(Path.GetDirectoryName(path));
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                var config = CsvUtils.GetDefaultConfiguration();
                config.Delimiter = ";";
                using (CsvHelper.CsvWriter csv = new CsvWriter(writer, config))
                {
                    if (header != null)
                    {
                        var headerLines = header.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                        foreach (var hl in headerLines)
                        {
                            csv.WriteField(hl);
                            csv.NextRecord();
                        }
                    }

                    csv.WriteField(ComponentsStrings.Severity);
                    csv.WriteField(CommissioningStrings.Parameter);
                    csv.WriteField(ComponentsStrings.OldValue);
                    csv.WriteField(ComponentsStrings.NewValue);
                    csv.WriteField(ComponentsStrings.Info);
                    csv.NextRecord();

                    foreach (var d in diagnostics)
                    {
                        csv.WriteField(d.Type.ToString());
                        csv.WriteField(d.ParameterName ?? string.Empty);
                        csv.WriteField(d.OldValue ?? string.Empty);
                        csv.WriteField(d.NewValue ?? string.Empty);
                        csv.WriteField(d.Description);
                        csv.NextRecord();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Diagnostic item
    /// </summary>
    public class Diagnostic
    {
        /// <summary>
        /// Type of diagnostic (warning, error, etc).
        /// </summary>
        public DiagnosticType Type { get; protected set; }
        /// <summary>
        /// Diagnostic message.
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// Parameter name.
        /// </summary>
        public string ParameterName { get; }
        /// <summary>
        /// New parameter value.
        /// </summary>
        public string NewValue { get; }
        /// <summary>
        /// Old parameter value.
        /// </summary>
        public string OldValue { get; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Type of diagnostic (warning, error, etc).</param>
        /// <param name="description">Diagnostic message.</param>
        public Diagnostic(DiagnosticType type, string description)
        {
            Type = type;
            Description = description;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Type of diagnostic (warning, error, etc).</param>
        /// <param name="description">Diagnostic message.</param>
        /// <param name="parameterName">Parameter name.</param>
        /// <param name="oldValue">Old parameter string.</param>
        /// <param name="newValue">New parameter string.</param>
        public Diagnostic(DiagnosticType type, string description, string parameterName, string oldValue, string newValue) :
                            this(type, description)
        {
            ParameterName = parameterName;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
