using File2CFHelper.HighLevel.CT;
using System;
using System.IO;

namespace File2CFHelper.HighLevel
{
    public class File2CT
    {
        private Header header;
        private Modification modification;
        private Languages languagesDefinition;

        public Header Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
            }
        }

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

        public Languages LanguagesDefinition
        {
            get
            {
                return this.languagesDefinition;
            }
            set
            {
                this.languagesDefinition = value;
            }
        }

        public File2CT()
        {
            this.header = new Header();
            this.modification = new Modification();
            this.languagesDefinition = new Languages();
        }

        public File2CT(Languages defaultLanguages) : this()
        {
            this.languagesDefinition = defaultLanguages;
        }

        public bool Load(string filename)
        {
            bool result;
            try
            {
                File2CFHelper.LowLevel.File2CT.File2CT rawtext = new File2CFHelper.LowLevel.File2CT.File2CT();
                File2CFHelper.LowLevel.File2CT.Serialize_CT serializer = new File2CFHelper.LowLevel.File2CT.Serialize_CT();
                DateTime now = DateTime.Now;
                serializer.ReadFile(filename, ref rawtext);
                TimeSpan elapsed = now.Subtract(DateTime.Now);
                result = this.ExtractRawData(rawtext);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public bool Save(string filename)
        {
            bool result;
            try
            {
                File2CFHelper.LowLevel.File2CT.File2CT rawtext = new File2CFHelper.LowLevel.File2CT.File2CT();
                if (this.FillRawData(rawtext))
                {
                    File2CFHelper.LowLevel.File2CT.Serialize_CT serializer = new File2CFHelper.LowLevel.File2CT.Serialize_CT();
                    serializer.WriteFile(filename, rawtext);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public bool Export2POT(string potFilename, string[,] translations, string[,] descriptions)
        {
            return this.Export2POT(potFilename, translations, descriptions, false);
        }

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
                    if (translations[i, 0] != null)
                    {
                        streamWriter.WriteLine();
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

        private bool ExtractRawData(File2CFHelper.LowLevel.File2CT.File2CT rawtext)
        {
            try
            {
                if (rawtext.Header != null)
                {
                    this.header.Generator = rawtext.Header.GENERATOR;
                    this.header.Copyright = rawtext.Header.COPYRIGHT;
                    this.header.SchemaVer = rawtext.Header.SCHEMA_VER;
                    string generationDate = rawtext.Header.GENERATION_DATE;
                    this.header.GeneratorDate = new DateTime(int.Parse(generationDate.Substring(0, 4)), int.Parse(generationDate.Substring(4, 2)), int.Parse(generationDate.Substring(6, 2)), int.Parse(generationDate.Substring(8, 2)), int.Parse(generationDate.Substring(10, 2)), int.Parse(generationDate.Substring(12, 2)));
                }
                if (rawtext.Modification != null)
                {
                    this.modification.Author = rawtext.Modification.AUTHOR;
                    try
                    {
                        string modificationDate = rawtext.Modification.MODIFICATION_DATE;
                        this.modification.ModificationDate = new DateTime(int.Parse(modificationDate.Substring(0, 4)), int.Parse(modificationDate.Substring(4, 2)), int.Parse(modificationDate.Substring(6, 2)), int.Parse(modificationDate.Substring(8, 2)), int.Parse(modificationDate.Substring(10, 2)), int.Parse(modificationDate.Substring(12, 2)));
                    }
                    catch
                    {
                    }
                    this.modification.Version = rawtext.Modification.VERSION;
                }
                if (rawtext.Languages != null)
                {
                    this.languagesDefinition.DefaultISO = rawtext.Languages.DEFAULT_ISO;
                    if (rawtext.Languages.Language != null)
                    {
                        File2CFHelper.LowLevel.File2CT.Language[] rawLanguages = rawtext.Languages.Language;
                        for (int i = 0; i < rawLanguages.Length; i++)
                        {
                            File2CFHelper.LowLevel.File2CT.Language rawLanguage = rawLanguages[i];
                            Language language = new Language(rawLanguage.ISO);
                            this.languagesDefinition.Languages.Add(language.ISOName, language);
                            if (rawLanguage.KEYS != null)
                            {
                                File2CFHelper.LowLevel.File2CT.Key[] rawKeys = rawLanguage.KEYS;
                                for (int j = 0; j < rawKeys.Length; j++)
                                {
                                    File2CFHelper.LowLevel.File2CT.Key rawKey = rawKeys[j];
                                    if (rawKey.TRANSLATIONS != null)
                                    {
                                        Key key = new Key(rawKey.NAME);
                                        File2CFHelper.LowLevel.File2CT.Translation[] rawTranslations = rawKey.TRANSLATIONS;
                                        for (int k = 0; k < rawTranslations.Length; k++)
                                        {
                                            File2CFHelper.LowLevel.File2CT.Translation rawTranslation = rawTranslations[k];
                                            Translation translation = new Translation
                                            {
                                                Count = rawTranslation.COUNT,
                                                LongDescription = rawTranslation.LONG_DESCRIPTION,
                                                ShortDescription = rawTranslation.SHORT_DESCRIPTION,
                                                Description = rawTranslation.TRANSLATION,
                                                Comment = rawTranslation.COMMENT
                                            };
                                            key.Translations.Add(translation.Count, translation);
                                        }
                                        language.Keys.Add(key.Name, key);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        private bool FillRawData(File2CFHelper.LowLevel.File2CT.File2CT rawtext)
        {
            rawtext.Header = new File2CFHelper.LowLevel.File2CT.Header();
            rawtext.Header.GENERATOR = this.header.Generator;
            rawtext.Header.COPYRIGHT = this.header.Copyright;
            rawtext.Header.SCHEMA_VER = this.header.SchemaVer;
            rawtext.Header.GENERATION_DATE = this.header.GeneratorDate.ToString("yyyyMMddHHmmss");
            rawtext.Modification = new File2CFHelper.LowLevel.File2CT.Modification();
            rawtext.Modification.AUTHOR = this.modification.Author;
            rawtext.Modification.MODIFICATION_DATE = this.modification.ModificationDate.ToString("yyyyMMddHHmmss");
            rawtext.Modification.VERSION = this.modification.Version;
            rawtext.Languages = new File2CFHelper.LowLevel.File2CT.Languages();
            rawtext.Languages.DEFAULT_ISO = this.languagesDefinition.DefaultISO;
            rawtext.Languages.Language = new File2CFHelper.LowLevel.File2CT.Language[this.languagesDefinition.Languages.Count];
            int languageIndex = 0;
            foreach (Language language in this.languagesDefinition.Languages.Values)
            {
                rawtext.Languages.Language[languageIndex] = new File2CFHelper.LowLevel.File2CT.Language();
                rawtext.Languages.Language[languageIndex].ISO = language.ISOName;
                rawtext.Languages.Language[languageIndex].KEYS = new File2CFHelper.LowLevel.File2CT.Key[language.Keys.Count];
                int keyIndex = 0;
                foreach (Key key in language.Keys.Values)
                {
                    rawtext.Languages.Language[languageIndex].KEYS[keyIndex] = new File2CFHelper.LowLevel.File2CT.Key();
                    rawtext.Languages.Language[languageIndex].KEYS[keyIndex].NAME = key.Name;
                    rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS = new File2CFHelper.LowLevel.File2CT.Translation[key.Translations.Count];
                    int translationIndex = 0;
                    foreach (Translation translation in key.Translations.Values)
                    {
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex] = new File2CFHelper.LowLevel.File2CT.Translation();
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex].COMMENT = translation.Comment;
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex].COUNT = translation.Count;
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex].LONG_DESCRIPTION = translation.LongDescription;
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex].SHORT_DESCRIPTION = translation.ShortDescription;
                        rawtext.Languages.Language[languageIndex].KEYS[keyIndex].TRANSLATIONS[translationIndex].TRANSLATION = translation.Description;
                        translationIndex++;
                    }
                    keyIndex++;
                }
                languageIndex++;
            }
            return true;
        }

        private string Quote(string str)
        {
            return "\"" + str + "\"";
        }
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
