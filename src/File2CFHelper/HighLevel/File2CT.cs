/*
 * Adds a Modification object to File2CT and writes translation tables as a gettext-style POT file.
 * Export2POT takes two parallel two-dimensional arrays. In translations, each row holds the text,
 * its context and, in column 3, a language code; in descriptions, each row holds an optional
 * source text and plural form for the same row. Each row with a text becomes a block of # comment
 * lines followed by msgid, msgstr and optional msgid_plural and msgctxt lines, written exactly as
 * given with no quotes added.
 */
using File2CFHelper.HighLevel.CT;
using System;
using System.IO;

namespace File2CFHelper.HighLevel
{
    public partial class File2CT
    {
        private Modification modification = new Modification();

        public Modification Modification
        {
            get
            {
                return this.modification;
            }
            set
            {
                this.modification = value;
            }
        }

        /// <summary>
        /// Exports without the HACCP warning comment.
        /// </summary>
        public bool Export2POT(string potFilename, string[,] translations, string[,] descriptions)
        {
            return this.Export2POT(potFilename, translations, descriptions, false);
        }

        /// <summary>
        /// Deletes any existing file, clearing its read-only flag first. It then writes a header
        /// entry with an empty msgid and a msgstr whose text ends in a nested pair of empty quotes.
        /// translations needs at least four columns. descriptions needs at least as many rows as
        /// translations, plus a second column wherever a description is given. Any exception
        /// returns false.
        /// </summary>
        public bool Export2POT(string potFilename, string[,] translations, string[,] descriptions, bool HACCPLabels)
        {
            bool result;
            try
            {
                if (File.Exists(potFilename))
                {
                    new FileInfo(potFilename).Attributes &= ~FileAttributes.ReadOnly;
                    File.Delete(potFilename);
                }
                StreamWriter streamWriter = File.CreateText(potFilename);
                streamWriter.WriteLine("msgid " + this.Quote(""));
                streamWriter.WriteLine("msgstr " + this.Quote("Project-Id-Version: PACKAGE_NAME VERSION Report-Msgid-Bugs-To : " + this.Quote("")));
                streamWriter.WriteLine();
                for (int i = 0; i < translations.GetLength(0); i++)
                {
                    // Rows whose text is null are skipped entirely, whatever the other columns
                    // hold.
                    if (translations[i, 0] != null)
                    {
                        streamWriter.WriteLine();
                        // The first comment names the row's language code. A second comment, added
                        // only for a non-empty text, gives that code through GetCountryCode, so IT
                        // gives code it.
                        streamWriter.WriteLine("#\t" + translations[i, 3] + " language = en");
                        if (translations[i, 0] != "")
                        {
                            streamWriter.WriteLine("#\t" + translations[i, 0] + " language = " + this.GetCountryCode( translations[i, 3] ));
                        }
                        if (descriptions[i, 0] != null && descriptions[i, 0] != "")
                        {
                            streamWriter.WriteLine("#\t" + translations[i, 0] + " language = en");
                        }
                        if (HACCPLabels)
                        {
                            streamWriter.WriteLine("#\tNO LABELS CAN BE REMOVED NOR RENAMED!!!!");
                        }
                        // With a description, the description is the msgid and the text is the
                        // msgstr, and the context line is always written, even when empty. Without
                        // one, the text is used as both msgid and msgstr, and the context is
                        // written only when non-empty.
                        if (descriptions[i, 0] != null)
                        {
                            streamWriter.WriteLine("msgid " + descriptions[i, 0]);
                            streamWriter.WriteLine("msgstr " + translations[i, 0]);
                            if (descriptions[i, 1] != null)
                            {
                                streamWriter.WriteLine("msgid_plural " + descriptions[i, 1]);
                            }
                            streamWriter.WriteLine("msgctxt " + translations[i, 1]);
                        }
                        else
                        {
                            streamWriter.WriteLine("msgid " + translations[i, 0]);
                            streamWriter.WriteLine("msgstr " + translations[i, 0]);
                            if (translations[i, 1] != null && translations[i, 1] != "")
                            {
                                streamWriter.WriteLine("msgctxt " + translations[i, 1]);
                            }
                        }
                    }
                }
                streamWriter.Close();
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Wraps the text in double quotes; quotes inside it are left as they are.
        /// </summary>
        private string Quote(string str)
        {
            return "\"" + str + "\"";
        }
        /// <summary>
        /// Maps a two-letter code in any case to "code" followed by the lowercase code, or, for a
        /// few languages, to "zone" followed by a region-qualified name. An unlisted code gives
        /// "code" followed by the text as passed, so Xx gives code Xx. A null code throws, and
        /// Export2POT reports that as false.
        /// </summary>
        private string GetCountryCode( string country ) {
            switch( country.ToUpperInvariant() ) {
                case "EN":
                    return "code en";
                case "AR":
                    return "zone ar_ae";
                case "BG":
                    return "code bg";
                case "CS":
                    return "code cs";
                case "ZH":
                    return "zone zh_cn";
                case "DE":
                    return "code de";
                case "EL":
                    return "code el";
                case "ES":
                    return "code es";
                case "FA":
                    return "zone fa_ir";
                case "FI":
                    return "code fi";
                case "FR":
                    return "code fr";
                case "HI":
                    return "code hi";
                case "HR":
                    return "code hr";
                case "HU":
                    return "code hu";
                case "IT":
                    return "code it";
                case "JA":
                    return "code ja";
                case "KO":
                    return "code ko";
                case "NL":
                    return "code nl";
                case "NO":
                    return "code no";
                case "PL":
                    return "code pl";
                case "PT":
                    return "code pt";
                case "RO":
                    return "code ro";
                case "RU":
                    return "code ru";
                case "SK":
                    return "code sk";
                case "SL":
                    return "code sl";
                case "SQ":
                    return "code sq";
                case "SR":
                    return "code sr";
                case "SV":
                    return "code sv";
                case "TH":
                    return "zone th_th";
                case "TR":
                    return "code tr";
                case "TS":
                    return "code ts";
                case "TW":
                    return "code tw";
                case "UR":
                    return "zone ur_pk";
                case "VE":
                    return "code ve";
                case "XH":
                    return "code xh";
            }
            return "code " + country;
        }
    }
}
