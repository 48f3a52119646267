/*
 * Moves a set of LanguageData tables between memory and two file formats: a spreadsheet handled by
 * an IExcelService resolved from IoC, and InternationalizationData files. Load picks the format
 * from the file extension, fills a new instance and returns null on failure. Save writes the held
 * languages in the requested format. In the spreadsheet, row 1 is a header of Name, Default and
 * one column per named language, and each later row is one text name with its translations. The
 * language with a null or empty name is the default.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Services;
using ObvaVex.Targeting;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Reads/Writes languages data from different sources
    /// </summary>
    public class InternationalizationInOut
    {
        /// <summary>
        /// Xlsx and I18n have the same values as Excel and I18N, so they select the same branch
        /// everywhere.
        /// </summary>
        public enum Formats
        {
            Unknown,
            Excel,
            I18N,
            Xlsx = Excel,
            I18n = I18N
        }

        // Excel consts
        private const int rowHeader = 1;
        /// <summary>
        /// Rows and columns are 1-based as in the sheet; Col2Index turns a column into an index
        /// into the 0-based arrays returned by GetRow.
        /// </summary>
        private const int rowBeginData = 2;
        /// <summary>
        /// The number of fixed columns before the languages: Name and Default.
        /// </summary>
        private const int colsStatic = 2;
        private const int colName = 1;
        private const int colDefaultLang = 2;
        /// <summary>
        /// Used directly as a 0-based index when reading the header, where index 2 is the third
        /// cell, the first named language.
        /// </summary>
        private const int colFirstlang = 2;

        // Data
        private LanguageData[] languages;
        public LanguageData[] Languages { get { return languages; } }

        /// <summary>
        /// Used as the sheet name for both saving and loading, so a spreadsheet loads only in a
        /// process whose app domain friendly name matches the one that wrote it.
        /// </summary>
        private string mainSheetName = System.AppDomain.CurrentDomain.FriendlyName;
        private string headerColumnName = "Name";
        private string headerColumnDefault = "Default";

        public InternationalizationInOut(LanguageData[] languages)
        {
            this.languages = languages;
        }

        public InternationalizationInOut()
        {
            this.languages = new LanguageData[0];
        }

        /// <summary>
        /// Excel returns the spreadsheet result. I18N and Unknown always return true, and Unknown
        /// writes nothing.
        /// </summary>
        public bool Save(string filePath, Formats format)
        {
            switch (format)
            {
                case Formats.Excel:
                    return SaveToExcel(filePath);

                case Formats.I18N:
                    InternationalizationData i18n = new InternationalizationData() { Languages = this.languages };
                    i18n.Save(filePath);
                    break;
            }

            return true;
        }

        /// <summary>
        /// The format comes only from the extension. For I18N the file must yield at least one
        /// language, otherwise null is returned.
        /// </summary>
        public static InternationalizationInOut Load(string filePath)
        {
            InternationalizationInOut loader = null;
            Formats format = DetectFormat(filePath);

            switch (format)
            {
                case Formats.Excel:
                    loader = new InternationalizationInOut();
                    if (loader.LoadFromExcel(filePath))
                    {
                        return loader;
                    }
                    break;

                case Formats.I18N:
                    InternationalizationData i18n = InternationalizationData.Load(filePath);
                    if (i18n != null && i18n.Languages != null && i18n.Languages.Length > 0)
                    {
                        loader = new InternationalizationInOut();
                        loader.languages = i18n.Languages;
                        return loader;
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Checks the header, maps each column to a language, then reads data rows until the Name
        /// cell is empty. It returns false without touching languages when the sheet or header
        /// doesn't match.
        /// </summary>
        private bool LoadFromExcel(string filePath)
        {
            // Local Data
            Dictionary<int, Dictionary<string, string>> dataColumns = new Dictionary<int, Dictionary<string, string>>();
            Dictionary<int, string> languageNames = new Dictionary<int, string>();

            using (var excel = IoC.Instance.Resolve<IExcelService>())
            {
                excel.Load(filePath);
                if (!excel.SelectSheet(mainSheetName))
                {
                    return false;
                }

                int nrCols = excel.GetNrCellFilled(rowHeader);
                // At least one language column beyond Name and Default is required, so a sheet
                // with only those two is rejected.
                if (nrCols <= colsStatic)
                {
                    return false;
                }

                object[] row = excel.GetRow(rowHeader, nrCols);
                if (row[Col2Index(colName)].ToString() != headerColumnName)
                {
                    return false;
                }
                if (row[Col2Index(colDefaultLang)].ToString() != headerColumnDefault)
                {
                    return false;
                }

                // Both dictionaries are keyed by 0-based row index. Key colName, which is 1, is
                // also the index of the Default column, so it holds the default language under an
                // empty name.
                dataColumns.Add(colName, new Dictionary<string, string>());
                languageNames.Add(colName, string.Empty);
                for (int c = colFirstlang; c < row.Length; c++)
                {
                    string name = row[c].ToString();
                    dataColumns.Add(c, new Dictionary<string, string>());
                    languageNames.Add(c, name);
                }

                int r = rowBeginData;
                while (true)
                {
                    row = excel.GetRow(r, nrCols);
                    // A cell that is not a string, such as a number, reads as null here and ends
                    // the data just as an empty cell does.
                    string name = row[Col2Index(colName)] as string;
                    if (string.IsNullOrEmpty(name))
                    {
                        break;
                    }

                    // Starts at index 1 so the Default column and every language column are read
                    // and Name is skipped. Empty cells are not stored, so a missing translation
                    // stays absent rather than empty.
                    for (int c = Col2Index(colDefaultLang); c < row.Length; c++)
                    {
                        string value = row[c] as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // A name repeated in the sheet with a value in the same column makes
                            // Add throw ArgumentException.
                            dataColumns[c].Add(name, value.ToString());
                        }
                    }

                    r++;
                }

                // One LanguageData per column, the default included, replacing any languages held
                // before.
                languages = new LanguageData[dataColumns.Count];
                var i = 0;
                foreach (int c in languageNames.Keys)
                {
                    string langName = languageNames[c];
                    var texts = dataColumns[c];

                    LanguageData lang = new LanguageData()
                    {
                        Name = langName,
                        Values = texts.Select(v => new LanguageValue() { Name = v.Key, Text = v.Value }).ToArray()
                    };

                    languages[i] = lang;
                    i++;
                }
            }

            return true;
        }


        /// <summary>
        /// Builds the sorted union of text names over all languages, writes the header and one row
        /// per name, then formats and saves. It returns false at the first row that fails to add,
        /// without saving.
        /// </summary>
        private bool SaveToExcel(string filePath)
        {
            List<string> names = new List<string>();
            foreach (LanguageData lang in languages)
            {
                names = lang.Values.Select(v => v.Name).Union(names).ToList();
            }

            names = names.Distinct().OrderBy(n => n).ToList();

            // Only the first language with an empty name fills the Default column. Any other
            // language with an empty name is left out of the sheet, since userLangs excludes it.
            LanguageData langDefault = languages.FirstOrDefault(l => string.IsNullOrEmpty(l.Name));
            LanguageData[] userLangs = languages.Where(l => !string.IsNullOrEmpty(l.Name)).ToArray();

            using (var excel = IoC.Instance.Resolve<IExcelService>())
            {
                bool ok = true;
                excel.CreateSheet(mainSheetName);

                string[] header = BuildHeader(userLangs);
                ok = excel.AddRow(rowHeader, header);
                if (!ok)
                {
                    return ok;
                }

                int row = rowBeginData;
                foreach (string name in names)
                {
                    object[] rec = BuildRecord(name, langDefault, userLangs);
                    ok = excel.AddRow(row, rec);
                    if (!ok)
                    {
                        return ok;
                    }
                    row++;
                }

                // The last column is 2 plus the count of named languages, for example 5 with three
                // of them.
                FormatSheet(excel, colsStatic + userLangs.Length);
                return excel.Save(filePath);
            }
        }

        private string[] BuildHeader(LanguageData[] userLanguages)
        {
            List<string> header = new List<string>() { headerColumnName, headerColumnDefault };
            header.AddRange(userLanguages.Select(l => l.Name));
            return header.ToArray();
        }

        private object[] BuildRecord(string name, LanguageData defaultLanguage, LanguageData[] userLanguages)
        {
            List<object> records = new List<object>();

            records.Add(name);
            records.Add(GetValue(name, defaultLanguage));
            foreach (var lang in userLanguages)
            {
                records.Add(GetValue(name, lang));
            }

            return records.ToArray();
        }

        private string GetValue(string name, LanguageData lang)
        {
            // A missing language and a missing name both give an empty cell.
            LanguageValue value = lang == null ? null : lang.GetValue(name);
            if (value == null)
            {
                return string.Empty;
            }
            return value.Text;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so file.XLSX is Unknown.
        /// </summary>
        private static Formats DetectFormat(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            switch (extension)
            {
                case ".xlsx":
                    return Formats.Excel;

                case ".sti18n":
                    return Formats.I18N;
            }

            return Formats.Unknown;
        }

        private static void FormatSheet(IExcelService excel, int lastCol)
        {
            excel.BoldRow(rowHeader, true);
            excel.AutoFit(rowHeader, lastCol);
        }


        private static int Col2Index(int col)
        {
            return col - 1;
        }
    }
}
