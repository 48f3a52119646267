/*
 * Maps between an in-memory device description and the low-level File2CF tree that Serialize_2cf
 * reads and writes, and also imports and exports the semicolon-separated VAR text format. Load
 * reads a file through the serializer, and ExtractRawData copies each section that is present into
 * the public collections. Save runs the opposite path through FillRawData and then writes the
 * file. A failed Load or Save keeps the exception in ThrownEx and writes its text to a file named
 * after the target plus ".ex". ImportVAR and Export2VAR only touch the supervisor variables,
 * device type, hardware ID, software version, data logging and the translations held in a File2CT,
 * using unit and category lists loaded once from a var.cfg file.
 */
using File2CFHelper.HighLevel.CF;
using File2CFHelper.HighLevel.CT;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace File2CFHelper.HighLevel
{
    public class File2CF
    {
        /// <summary>
        /// Chooses how a [DataLogging] line sets history: the marker H gives Time, and any other
        /// marker gives Variation.
        /// </summary>
        private enum DataLoggingType
        {
            Time,
            Variation
        }

        /// <summary>
        /// Field positions in a [VarList] line, in the same order as the VarListFormat header that
        /// Export2VAR writes. ManageVarList reads the name, type and address fields
        /// unconditionally. It reads any other field only when the line has more fields than that
        /// field's index.
        /// </summary>
        private const int IdxVarName = 0;
        private const int IdxVType = 1;
        private const int IdxVAddr = 2;
        private const int IdxRW = 3;
        private const int IdxDescr = 4;
        private const int IdxMinVal = 5;
        private const int IdxMaxVal = 6;
        private const int IdxDefaultVal = 7;
        private const int IdxMeasUnit = 8;
        private const int IdxGroup = 9;
        private const int IdxShortDescr = 10;
        private const int IdxDetailedDescr = 11;

        /// <summary>
        /// Section objects and collections that Load fills, Save writes and callers edit through
        /// the properties below; ImportVAR and Export2VAR only use device, sv and the translations
        /// of a File2CT.
        /// </summary>
        private File2CFHelper.HighLevel.CF.Header header;
        private Device device;
        private DeviceInformation deviceInformation;
        /// <summary>
        /// Three independent configuration sets, read from and written to VARIABLES_DESCRIPTION,
        /// E2PROM_KEY_SECTION and FILE_TXT_SECTION respectively, each keyed by configuration name.
        /// </summary>
        private Dictionary<string, Configuration> configurations;
        private Dictionary<string, Configuration> e2PROM_configurations;
        private Dictionary<string, Configuration> file_txt_configurations;
        private Supervisor sv;
        /// <summary>
        /// Extended supervisor ports keyed by port ID, each holding its own variable list and CRC.
        /// </summary>
        private Dictionary<int, SupervisorPort> svPorts;
        private LON lon;
        private BacNet bacNet;
        /// <summary>
        /// Checksum lists of the E2PROM and file text sections, each keyed by checksum Id.
        /// </summary>
        private Info e2PROM_informations;
        private Info file_txt_informations;
        /// <summary>
        /// Rules keyed by name; their return and parameter types are stored in the file as short
        /// System type names.
        /// </summary>
        private Dictionary<string, Rule> rules;
        /// <summary>
        /// Exception from the last failed Load or Save; both reset it to null at the start of their
        /// try block, and ImportVAR and Export2VAR never set it.
        /// </summary>
        private Exception thrownEx;
        /// <summary>
        /// Unit code to a comma-separated list of VAR aliases, and category code to VAR group name,
        /// both read from var.cfg. They stay null until the first ImportVAR or Export2VAR call and
        /// are then filled at most once per instance.
        /// </summary>
        private Dictionary<int, string> measureUnitList;
        private Dictionary<int, string> categoryList;
        /// <summary>
        /// Highest category code read from var.cfg, or 0 when none was read. GetCategory2CFFromVAR
        /// returns it for any non-blank group name that matches no category.
        /// </summary>
        private int lastCategoryCode;
        /// <summary>
        /// Allowed history depths and frequencies. Both arrays are in ascending order, because
        /// GetValidDepthIndex and GetValidFreqIndex pick the first entry that is not smaller than
        /// the request.
        /// </summary>
        private int[] availableDepths;
        private int[] availableFreq;
        /// <summary>
        /// Rows follow availableDepths and columns follow availableFreq; a true cell means that
        /// depth may be paired with that frequency.
        /// </summary>
        private bool[,] availability;
        /// <summary>
        /// Nesting level of InheritFrom imports in progress. ResolveMinMax runs only when this is
        /// back at 0, that is after the outermost file has been read.
        /// </summary>
        private int importDepth;

        /// <summary>
        /// Setters replace whole objects without a null check. FillRawData and Export2VAR read
        /// members of these objects, so a null value makes Save or Export2VAR end with false.
        /// </summary>
        public File2CFHelper.HighLevel.CF.Header Header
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

        public Device Device
        {
            get
            {
                return this.device;
            }
            set
            {
                this.device = value;
            }
        }

        public DeviceInformation DeviceInformation
        {
            get
            {
                return this.deviceInformation;
            }
            set
            {
                this.deviceInformation = value;
            }
        }

        /// <summary>
        /// The dictionary key should equal Configuration.Name, which is the key that
        /// ExtractVariables uses; FillVariables writes only the Name property, so a different key
        /// is not saved.
        /// </summary>
        public Dictionary<string, Configuration> Configurations
        {
            get
            {
                return this.configurations;
            }
            set
            {
                this.configurations = value;
            }
        }

        public Dictionary<string, Configuration> E2PROM_Configurations
        {
            get
            {
                return this.e2PROM_configurations;
            }
            set
            {
                this.e2PROM_configurations = value;
            }
        }

        public Dictionary<string, Configuration> File_Txt_Configurations
        {
            get
            {
                return this.file_txt_configurations;
            }
            set
            {
                this.file_txt_configurations = value;
            }
        }

        public Supervisor SV
        {
            get
            {
                return this.sv;
            }
            set
            {
                this.sv = value;
            }
        }

        /// <summary>
        /// Keyed by port ID, as in ExtractRawData; FillRawData writes port.ID, not the dictionary
        /// key.
        /// </summary>
        public Dictionary<int, SupervisorPort> SVPorts
        {
            get
            {
                return this.svPorts;
            }
            set
            {
                this.svPorts = value;
            }
        }

        public LON Lon
        {
            get
            {
                return this.lon;
            }
            set
            {
                this.lon = value;
            }
        }

        public BacNet BACNet
        {
            get
            {
                return this.bacNet;
            }
            set
            {
                this.bacNet = value;
            }
        }

        public Info E2PROM_informations
        {
            get
            {
                return this.e2PROM_informations;
            }
            set
            {
                this.e2PROM_informations = value;
            }
        }

        public Info File_Txt_informations
        {
            get
            {
                return this.file_txt_informations;
            }
            set
            {
                this.file_txt_informations = value;
            }
        }

        /// <summary>
        /// Keyed by rule name, as in ExtractRawData; FillRawData writes rule.Name, so a different
        /// key is not saved.
        /// </summary>
        public Dictionary<string, Rule> Rules
        {
            get
            {
                return this.rules;
            }
            set
            {
                this.rules = value;
            }
        }

        /// <summary>
        /// Read-only from outside; only Load and Save change it.
        /// </summary>
        public Exception ThrownEx
        {
            get
            {
                return this.thrownEx;
            }
        }

        /// <summary>
        /// Fills the history lookup tables and creates every section object and collection empty,
        /// so the properties are not null before Load, ImportVAR or Save use them.
        /// </summary>
        public File2CF()
        {
            this.availableDepths = new int[]
            {
                604800,
                2592000,
                5184000,
                15552000,
                31104000
            };
            this.availableFreq = new int[]
            {
                5,
                10,
                15,
                30,
                60,
                120,
                300,
                600,
                900,
                1800,
                3600
            };
            // Each of the five rows must hold eleven entries, one per availableFreq value, because
            // the lookups index it with a depth position and a frequency position. The first three
            // rows allow every frequency, the fourth allows only 300 and up, and the fifth only
            // 900 and up.
            this.availability = new bool[,]
            {
                {
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                },
                {
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                },
                {
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                },
                {
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    true,
                    true,
                    true
                },
                {
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    true
                }
            };
            this.header = new File2CFHelper.HighLevel.CF.Header();
            this.device = new Device();
            this.deviceInformation = new DeviceInformation();
            this.configurations = new Dictionary<string, Configuration>();
            this.e2PROM_configurations = new Dictionary<string, Configuration>();
            this.file_txt_configurations = new Dictionary<string, Configuration>();
            this.sv = new Supervisor();
            this.svPorts = new Dictionary<int, SupervisorPort>();
            this.lon = new LON();
            this.bacNet = new BacNet();
            this.e2PROM_informations = new Info();
            this.file_txt_informations = new Info();
            this.rules = new Dictionary<string, Rule>();
        }

        /// <summary>
        /// Reads a 2CF file and adds its contents to this instance, returning true on success and
        /// false after any exception. ExtractRawData clears only the device information before
        /// filling it. All other collections are filled with Dictionary.Add, so loading into an
        /// instance that already holds an entry with the same key throws, and Load returns false
        /// with the data copied up to that point.
        /// </summary>
        public bool Load(string filename)
        {
            // The old .ex file is removed before the attempt, so after a failure the .ex file
            // describes this attempt.
            this.RemoveExFile(filename);
            bool result;
            try
            {
                this.thrownEx = null;
                File2CFHelper.LowLevel.File2CF.File2CF file2cf = new File2CFHelper.LowLevel.File2CF.File2CF();
                File2CFHelper.LowLevel.File2CF.Serialize_2cf serializer = new File2CFHelper.LowLevel.File2CF.Serialize_2cf();
                // ReadFile fills file2cf through the ref parameter; an exception here or in
                // ExtractRawData reaches the catch below.
                serializer.ReadFile(filename, ref file2cf);
                result = this.ExtractRawData(file2cf);
            }
            catch (Exception ex)
            {
                this.thrownEx = ex;
                // AddExFile writes only when no .ex file exists. That is normally the case because
                // RemoveExFile ran just before; if that deletion failed, the older text is kept.
                this.AddExFile(filename, ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Builds a complete low-level tree from the current state through FillRawData and writes
        /// it with Serialize_2cf. Failures are reported as in Load: through ThrownEx, a .ex file
        /// and a false result.
        /// </summary>
        public bool Save(string filename)
        {
            bool result;
            try
            {
                this.thrownEx = null;
                this.RemoveExFile(filename);
                File2CFHelper.LowLevel.File2CF.File2CF file2cf = new File2CFHelper.LowLevel.File2CF.File2CF();
                if (this.FillRawData(file2cf))
                {
                    File2CFHelper.LowLevel.File2CF.Serialize_2cf serializer = new File2CFHelper.LowLevel.File2CF.Serialize_2cf();
                    serializer.WriteFile(filename, file2cf);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                this.thrownEx = ex;
                this.AddExFile(filename, ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes filename plus ".ex", clearing its read-only attribute first, since File.Delete
        /// throws on a read-only file. Any error is swallowed, so a file that cannot be removed
        /// does not stop Load or Save.
        /// </summary>
        private void RemoveExFile(string filename)
        {
            try
            {
                if (File.Exists(filename + ".ex"))
                {
                    FileInfo fileInfo = new FileInfo(filename + ".ex");
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                    File.Delete(filename + ".ex");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the exception's ToString text, which includes its type, message and stack trace,
        /// into filename plus ".ex", unless that file already exists; errors are swallowed.
        /// </summary>
        private void AddExFile(string filename, Exception ex)
        {
            try
            {
                if (!File.Exists(filename + ".ex"))
                {
                    StreamWriter streamWriter = File.CreateText(filename + ".ex");
                    streamWriter.WriteLine(ex);
                    streamWriter.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the VAR file as UTF-8, the encoding that File.CreateText in Export2VAR writes.
        /// </summary>
        public bool ImportVAR(string varFilename, ref File2CT file2ct)
        {
            return this.ImportVAR(varFilename, Encoding.UTF8, ref file2ct);
        }

        /// <summary>
        /// Merges a VAR file into sv.Variables, device.HWType, the supervisor IDs and the
        /// translations in file2ct, creating file2ct when it is null. A parent named by an
        /// InheritFrom line is imported first, so this file's lines override what the parent set
        /// for the same variable or key. Any exception is logged to ImportVAR.log and turns the
        /// result into false, and the remaining lines are skipped. Changes already made stay in
        /// place.
        /// </summary>
        public bool ImportVAR(string varFilename, Encoding encoding, ref File2CT file2ct)
        {
            bool result;
            try
            {
                // The unit and category lists come from var.cfg beside the VAR file, or else from
                // the current directory. Once loaded for this instance they are not reloaded, so a
                // later call that points to another directory reuses them.
                this.FillTranscodificationLists(new string[]
                {
                    Path.GetDirectoryName(varFilename),
                    Environment.CurrentDirectory
                });
                if (file2ct == null)
                {
                    file2ct = new File2CT();
                }
                // The whole file is read first, so the InheritFrom line can be found and its
                // parent imported before any line of this file is applied.
                List<string> lines = new List<string>();
                using (StreamReader streamReader = new StreamReader(varFilename, encoding))
                {
                    string readLine;
                    while ((readLine = streamReader.ReadLine()) != null)
                    {
                        lines.Add(readLine);
                    }
                }
                // Only the first line that starts with InheritFrom counts. It is searched before
                // trimming and without regard to section, so it may sit in any section but must
                // start at the first column. The parent is looked up in the same directory with
                // .var appended, e.g. InheritFrom=Base loads Base.var.
                int inheritIndex = lines.FindIndex((string s) => s.StartsWith("InheritFrom"));
                if (inheritIndex >= 0)
                {
                    this.importDepth++;
                    try
                    {
                        // The recursive call's result is ignored: a parent that fails logs its own
                        // error, and this file is still imported. The depth counter keeps the
                        // parent from running ResolveMinMax early, and the finally block restores
                        // it even if the call throws.
                        this.ImportVAR(Path.Combine(Path.GetDirectoryName(varFilename), this.GetValue(lines[inheritIndex]) + ".var"), encoding, ref file2ct);
                    }
                    finally
                    {
                        this.importDepth--;
                    }
                }
                string[] allLines = lines.ToArray();
                // English is always the default language and always exists, because ManageVarList
                // writes its descriptions straight into the EN entry.
                file2ct.LanguagesDefinition.DefaultISO = "EN";
                if (!file2ct.LanguagesDefinition.Languages.ContainsKey("EN"))
                {
                    file2ct.LanguagesDefinition.Languages.Add("EN", new Language("EN"));
                }
                // The section and language persist from a header line until the next header, and
                // continuation is true while a line with an unbalanced quote waits for the next
                // physical line.
                string currentLine = "";
                string section = "";
                string language = "";
                bool continuation = false;
                for (int i = 0; i < allLines.Length; i++)
                {
                    string rawLine = allLines[i];
                    if (continuation)
                    {
                        // A continued line is trimmed and appended with one space, so the
                        // indentation of the following physical line is lost.
                        currentLine = currentLine + " " + rawLine.Trim();
                    }
                    else
                    {
                        currentLine = rawLine.Trim();
                    }
                    // An odd number of quotes is taken to mean a quoted field spans lines. For
                    // example, A;"first part followed by second";1 joins into A;"first part
                    // second";1, which has two quotes and is then processed.
                    if (this.CountChar(currentLine, '"') % 2 == 1)
                    {
                        string[] fields = currentLine.Split(new char[]
                        {
                            ';'
                        });
                        bool quotedField = false;
                        // If any semicolon-separated piece already holds more than two quotes, the
                        // line is taken as complete despite the odd count and is not joined to the
                        // next one.
                        if (fields.Any((string field) => field.Count((char ch) => ch == '"') > 2))
                        {
                            quotedField = true;
                        }
                        if (!quotedField)
                        {
                            continuation = true;
                            continue;
                        }
                        continuation = false;
                    }
                    else
                    {
                        continuation = false;
                    }
                    if (!(currentLine == "") && !currentLine.StartsWith("//") && !currentLine.StartsWith("/*") && !currentLine.StartsWith(";"))
                    {
                        if (currentLine.StartsWith("["))
                        {
                            // For a [Language_XX] header, the two characters after the
                            // ten-character prefix become the language, keeping their case, e.g.
                            // [Language_IT] gives IT. Any other header clears the language.
                            section = currentLine.TrimEnd(new char[0]);
                            if (section.ToLowerInvariant().StartsWith("[language_"))
                            {
                                language = section.Substring(10, 2);
                            }
                            else
                            {
                                language = "";
                            }
                        }
                        else
                        {
                            // The three known sections are matched ignoring case. Lines under a
                            // [Language_XX] header go to ManageLanguage, and lines of any other
                            // section, such as [SynchClock], are ignored.
                            string sectionName = section.ToLowerInvariant();
                            if (sectionName != null)
                            {
                                if (sectionName == "[unittinfo]")
                                {
                                    this.ManageUnitTInfo(varFilename, currentLine);
                                    continue;
                                }
                                if (sectionName == "[varlist]")
                                {
                                    this.ManageVarList(ref file2ct, currentLine);
                                    continue;
                                }
                                if (sectionName == "[datalogging]")
                                {
                                    this.ManageDatalogging(currentLine);
                                    continue;
                                }
                            }
                            if (language != "")
                            {
                                this.ManageLanguage(file2ct, currentLine, language);
                            }
                        }
                    }
                }
                // Bounds are resolved once, after every inherited file is read, so a MinVal or
                // MaxVal may name a variable defined in any file of the chain.
                if (this.importDepth == 0)
                {
                    this.ResolveMinMax();
                }
                result = true;
            }
            catch (Exception ex)
            {
                this.WriteLog("ImportVAR Error : " + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Turns the raw MinVal and MaxVal text that ManageVarList stored in MinRifName and
        /// MaxRifName into a reference or a number. The name of an existing variable stays as the
        /// reference, and the numeric bound becomes 0. Any other non-empty text is parsed and
        /// scaled by FieldFormat, and the name is cleared, e.g. "-5.5" with FieldFormat 1 gives
        /// -55. It processes every entry in sv.Variables, including any that were there before this
        /// import.
        /// </summary>
        private void ResolveMinMax()
        {
            string[] keys = new string[this.sv.Variables.Count];
            this.sv.Variables.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                SVVariable variable = this.sv.Variables[key];
                string minRifName = variable.MinRifName;
                string maxRifName = variable.MaxRifName;
                if (minRifName == "")
                {
                    variable.Min = 12345;
                    // The marker is not empty, so Export2VAR writes the literal **NOTSET** into
                    // the bound field rather than a number.
                    variable.MinRifName = "**NOTSET**";
                }
                else
                {
                    // Text that is neither a variable name nor a number gives 0 through
                    // GetUnformattedValue and clears the name, so Export2VAR then writes the
                    // formatted 0.
                    if (this.sv.Variables.ContainsKey(minRifName))
                    {
                        variable.Min = 0;
                        variable.MinRifName = minRifName;
                    }
                    else
                    {
                        variable.Min = this.GetUnformattedValue(minRifName, variable.FieldFormat);
                        variable.MinRifName = "";
                    }
                }
                if (maxRifName == "")
                {
                    variable.Max = 12345;
                    variable.MaxRifName = "**NOTSET**";
                }
                else
                {
                    if (this.sv.Variables.ContainsKey(maxRifName))
                    {
                        variable.Max = 0;
                        variable.MaxRifName = maxRifName;
                    }
                    else
                    {
                        variable.Max = this.GetUnformattedValue(maxRifName, variable.FieldFormat);
                        variable.MaxRifName = "";
                    }
                }
            }
        }

        /// <summary>
        /// Counts occurrences with repeated IndexOf calls. Each pass counts one hit and moves past
        /// it. The pass that finds nothing also counts once before position wraps to 0 and ends the
        /// loop, hence the final decrement. For x"y" the passes find 1, 3 and then -1, giving 3
        /// before the decrement and 2 after; an empty string gives 0.
        /// </summary>
        private int CountChar(string line, char ch)
        {
            int position = 0;
            int count = 0;
            do
            {
                position = line.IndexOf(ch, position);
                count++;
                position++;
            }
            while (position > 0);
            count--;
            return count;
        }

        /// <summary>
        /// Stores one Key="description";"short";"long" line as translation 0 of that key in the
        /// given language, creating the language, key and translation as needed. Missing short or
        /// long parts become empty strings and Comment is always cleared, so each line replaces all
        /// four texts. Quotes around the key are removed, so "Var1"=... and Var1=... address the
        /// same key.
        /// </summary>
        private void ManageLanguage(File2CT file2ct, string line, string language)
        {
            string keyName = this.GetItem(line).Trim(new char[]
            {
                '"'
            });
            string[] values = this.SplitValues(this.GetValue(line), ';');
            string description = values[0].Trim(new char[]
            {
                '"'
            });
            string shortDescription = (values.Length > 1) ? values[1].Trim(new char[]
            {
                '"'
            }) : "";
            string longDescription = (values.Length > 2) ? values[2].Trim(new char[]
            {
                '"'
            }) : "";
            if (!file2ct.LanguagesDefinition.Languages.ContainsKey(language))
            {
                file2ct.LanguagesDefinition.Languages.Add(language, new Language(language));
            }
            if (!file2ct.LanguagesDefinition.Languages[language].Keys.ContainsKey(keyName))
            {
                file2ct.LanguagesDefinition.Languages[language].Keys.Add(keyName, new Key(keyName));
            }
            if (!file2ct.LanguagesDefinition.Languages[language].Keys[keyName].Translations.ContainsKey(0))
            {
                file2ct.LanguagesDefinition.Languages[language].Keys[keyName].Translations.Add(0, new Translation(0));
            }
            Translation translation = file2ct.LanguagesDefinition.Languages[language].Keys[keyName].Translations[0];
            translation.Comment = "";
            translation.ShortDescription = shortDescription;
            translation.Description = description;
            translation.LongDescription = longDescription;
        }

        /// <summary>
        /// Creates or updates the supervisor variable described by one [VarList] line and replaces
        /// its EN translation key. The type code chooses a fixed type, number of decimals, view
        /// format, sign and size. A line that gets past the type needs at least three fields and an
        /// integer address, and an integer R/W when that field is present. Otherwise the exception
        /// ends the whole import, leaving this variable partly set.
        /// </summary>
        private void ManageVarList(ref File2CT file2ct, string line)
        {
            string[] fields = this.SplitValues(line, ';');
            string name = fields[IdxVarName];
            // An existing entry is reused, so a child file's line overwrites the type settings,
            // address and bounds that a parent set. Optional fields the line omits, such as
            // Default or Unit, keep their earlier values.
            if (!this.sv.Variables.ContainsKey(name))
            {
                this.sv.Variables.Add(name, new SVVariable(name));
            }
            SVVariable variable = this.sv.Variables[name];
            variable.Name = name;
            string typeCode = fields[IdxVType];
            // Codes 3, 8, 14, 15, 16, 17, 18, 19 and 23 all become SVVarType.Integer with
            // FieldFormat 0, differing only in a 16- or 32-bit size. Export2VAR writes the numeric
            // SVVarType, so it cannot write each of these codes back as it was read.
            switch (typeCode)
            {
                // Code 0 removes the entry, even one inherited from a parent file, and the rest of
                // the line is not read.
                case "0":
                    {
                        if (this.sv.Variables.ContainsKey(name))
                        {
                            this.sv.Variables.Remove(name);
                        }
                        return;
                    }
                case "1":
                    variable.Type = SVVarType.Digital;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "0";
                    variable.Signed = true;
                    variable.Dimension = 8;
                    variable.Length = 8;
                    break;
                case "2":
                    variable.Type = SVVarType.Analogic;
                    // FieldFormat is the number of decimals: GetUnformattedValue scales Default
                    // and the numeric bounds by 10 to that power, so with 1 a default of 21.5 is
                    // stored as 215.
                    variable.FieldFormat = 1;
                    variable.ViewFormat = "#0.#";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "3":
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "4":
                    variable.Type = SVVarType.Alarm;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "0";
                    variable.Signed = false;
                    variable.Dimension = 8;
                    variable.Length = 8;
                    break;
                case "8":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 8 (Integer with 2 decimals). Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "14":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 14 (Long with 1 decimal). Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "15":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 15 (Long with 2 decimal). Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "16":
                    this.WriteLog("Variable " + name + " is type 16 (Long 32bit) (Brisator)");
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 32;
                    variable.Length = 32;
                    break;
                case "17":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 17 (Long 32 bit with 1 decimal) (Brisator) Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 32;
                    variable.Length = 32;
                    break;
                case "18":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 18 (Long 32 bit with 2 decimal) (Brisator) Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 32;
                    variable.Length = 32;
                    break;
                case "19":
                    this.WriteLog("Variable " + name + " is type 19 (Long 32 * 10) (Brisator)");
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 32;
                    variable.Length = 32;
                    break;
                case "22":
                    // Analog like code 2, but with 0 decimals, so values are stored unscaled.
                    variable.Type = SVVarType.Analogic;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "23":
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type 23 (integer with 1 decimal). Because integers has no decimals, it will be converted in integer with 0 decimals"
                    }));
                    variable.Type = SVVarType.Integer;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                case "40":
                    variable.Type = SVVarType.Alarm;
                    variable.FieldFormat = 0;
                    variable.ViewFormat = "##0";
                    variable.Signed = true;
                    variable.Dimension = 16;
                    variable.Length = 16;
                    break;
                // Unknown codes remove the entry created or found above, including one from a
                // parent file, and log the code without stopping the import.
                default:
                    if (this.sv.Variables.ContainsKey(name))
                    {
                        this.sv.Variables.Remove(name);
                    }
                    this.WriteLog(string.Concat(new string[]
                    {
                        "Variable ",
                        name,
                        " is type ",
                        fields[IdxVType],
                        ". This type is not supported. Variable will be skipped."
                    }));
                    return;
            }
            if (fields.Length > IdxRW)
            {
                // R/W is parsed as an integer and cast to SVVarRW; text that is not an integer
                // throws.
                variable.RW = (SVVarRW)int.Parse(fields[IdxRW]);
            }
            variable.BitPosition = 0;
            variable.DescriptionKey = fields[IdxVarName];
            // The single address field sets both the read index and the write index.
            variable.Index = int.Parse(fields[IdxVAddr]);
            variable.IndexWrite = int.Parse(fields[IdxVAddr]);
            if (fields.Length > IdxDefaultVal)
            {
                // Default is parsed and scaled now, but MinVal and MaxVal are kept as raw text and
                // resolved later by ResolveMinMax, because they may name a variable that has not
                // been read yet.
                variable.Default = this.GetUnformattedValue(fields[IdxDefaultVal], variable.FieldFormat);
            }
            if (fields.Length > IdxMaxVal)
            {
                variable.MaxRifName = fields[IdxMaxVal].Trim();
            }
            if (fields.Length > IdxMinVal)
            {
                variable.MinRifName = fields[IdxMinVal].Trim();
            }
            // Alarm variables always get category 55, whatever the Group field says. Other
            // variables keep their previous category when the line has no Group field.
            if (variable.Type == SVVarType.Alarm)
            {
                variable.Category = 55;
            }
            else
            {
                if (fields.Length > IdxGroup)
                {
                    variable.Category = this.GetCategory2CFFromVAR(fields[IdxGroup]);
                }
            }
            // These settings are reset on every [VarList] line. A [DataLogging] entry therefore
            // only takes effect when it comes after the variable's line, and a child file's line
            // clears history that a parent set.
            variable.Priority = 1;
            variable.Relay = false;
            if (fields.Length > IdxMeasUnit)
            {
                variable.Unit = this.GetUnit2CFFromVAR(fields[IdxMeasUnit]);
            }
            variable.Visibility = "NONE";
            variable.History = false;
            variable.HACCP = false;
            // The EN key is rebuilt from this line and replaces any existing one, so texts that a
            // [Language_EN] section set earlier are discarded. A [Language_EN] line that comes
            // later updates this key instead. Description fields the line omits stay as
            // Translation's constructor leaves them.
            Key key = new Key(fields[IdxVarName]);
            Translation translation = new Translation(0);
            if (fields.Length > IdxShortDescr)
            {
                translation.ShortDescription = fields[IdxShortDescr];
            }
            if (fields.Length > IdxDescr)
            {
                translation.Description = fields[IdxDescr];
            }
            if (fields.Length > IdxDetailedDescr)
            {
                translation.LongDescription = fields[IdxDetailedDescr];
            }
            key.Translations.Add(0, translation);
            if (file2ct.LanguagesDefinition.Languages["EN"].Keys.ContainsKey(fields[IdxVarName]))
            {
                file2ct.LanguagesDefinition.Languages["EN"].Keys[fields[IdxVarName]] = key;
                return;
            }
            file2ct.LanguagesDefinition.Languages["EN"].Keys.Add(fields[IdxVarName], key);
        }

        /// <summary>
        /// Returns the first unit code, in dictionary order, whose comma-separated alias list
        /// contains the text, ignoring case. The comparison is otherwise exact, so an alias with a
        /// space after the comma does not match. With aliases "a,b" for code 3, "B" gives 3; no
        /// match gives 0.
        /// </summary>
        private int GetUnit2CFFromVAR(string measureUnitString)
        {
            int result;
            foreach (int unitCode in this.measureUnitList.Keys)
            {
                string[] aliases = this.measureUnitList[unitCode].Split(new char[]
                {
                    ','
                });
                for (int i = 0; i < aliases.Length; i++)
                {
                    string alias = aliases[i];
                    if (alias.ToLowerInvariant() == measureUnitString.ToLowerInvariant())
                    {
                        result = unitCode;
                        return result;
                    }
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Maps a group name to a category code: blank text gives 1, a case-insensitive exact match
        /// gives that code, and any other text gives lastCategoryCode.
        /// </summary>
        private int GetCategory2CFFromVAR(string categoryString)
        {
            int result;
            if (categoryString.Trim() == "")
            {
                result = 1;
            }
            else
            {
                foreach (int categoryCode in this.categoryList.Keys)
                {
                    if (this.categoryList[categoryCode].ToLowerInvariant() == categoryString.ToLowerInvariant())
                    {
                        result = categoryCode;
                        return result;
                    }
                }
                result = this.lastCategoryCode;
            }
            return result;
        }

        /// <summary>
        /// Returns an empty string when the text parses as a double in the current culture,
        /// otherwise the text itself.
        /// </summary>
        private string GetRifName(string valueString)
        {
            double parsed;
            string result;
            if (double.TryParse(valueString, out parsed))
            {
                result = "";
            }
            else
            {
                result = valueString;
            }
            return result;
        }

        /// <summary>
        /// Parses decimal text in the current culture and scales it to an integer with the given
        /// number of decimals. Convert.ToInt32 rounds halves to even, so "2.25" with 1 decimal
        /// gives 22.5 and then 22, while "3.5" with 0 decimals gives 4. Text that does not parse
        /// gives 0, and a scaled value outside the int range throws OverflowException.
        /// </summary>
        private int GetUnformattedValue(string valueString, int decimals)
        {
            double value;
            int result;
            if (double.TryParse(valueString, out value))
            {
                value *= Math.Pow(10.0, (double)decimals);
                result = Convert.ToInt32(value);
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Appends one line to ImportVAR.log in the current directory, opening and closing the file
        /// for each message. Warnings from ManageVarList and ManageUnitTInfo go through it without
        /// stopping the import.
        /// </summary>
        private void WriteLog(string text)
        {
            using (StreamWriter streamWriter = File.AppendText(Path.Combine(Environment.CurrentDirectory, "ImportVAR.log")))
            {
                streamWriter.WriteLine(text);
            }
        }

        /// <summary>
        /// Has no effect; ManageUnitTInfo calls it for directives that it accepts but does not
        /// store.
        /// </summary>
        private void DoNothing()
        {
        }

        /// <summary>
        /// Parses the text after the first '=' with surrounding quotes removed, e.g. HWid="12"
        /// gives 12; anything that is not an integer gives 0.
        /// </summary>
        private int GetIntValue(string line)
        {
            int result = 0;
            if (int.TryParse(this.GetValue(line).Trim(new char[]
            {
                '"'
            }), out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Returns the trimmed text after the first '=', which may itself contain '='; a line
        /// without '=' gives an empty string.
        /// </summary>
        private string GetValue(string line)
        {
            string result = "";
            int index = line.IndexOf('=');
            if (index >= 0)
            {
                result = line.Substring(index + 1).Trim();
            }
            return result;
        }

        /// <summary>
        /// Returns the trimmed text before the first '=', e.g. A = B=C gives A, or an empty string
        /// when there is no '='.
        /// </summary>
        private string GetItem(string line)
        {
            string result = "";
            if (line.Contains("="))
            {
                result = line.Split(new char[]
                {
                    '='
                })[0].Trim();
            }
            return result;
        }

        /// <summary>
        /// Splits on the separator except where it lies inside double quotes, then trims each part
        /// of spaces and of any leading or trailing quotes. For x;"p;q";y, the quote at index 2
        /// opens a quoted run and the one at index 6 closes it. The semicolon at index 4 is
        /// therefore kept, and the result is x, p;q and y. An empty string gives one empty part,
        /// and a trailing separator adds an empty last part.
        /// </summary>
        private string[] SplitValues(string valuesString, char separator)
        {
            // insideQuotes[i] is true when an odd number of quotes occur up to and including
            // position i. An opening quote therefore counts as inside and its closing quote as
            // outside, which does not matter because neither is a separator.
            bool[] insideQuotes = new bool[valuesString.Length];
            char[] chars = new char[valuesString.Length];
            chars = valuesString.ToCharArray();
            bool quoted = false;
            for (int i = 0; i < valuesString.Length; i++)
            {
                if (chars[i] == '"')
                {
                    quoted = !quoted;
                }
                insideQuotes[i] = quoted;
            }
            int position = 0;
            int lastSeparator = -1;
            List<string> values = new List<string>();
            // Each pass finds the next separator from position, and separators inside quotes are
            // passed over without cutting. The loop ends when the search finds nothing or reaches
            // the last character, and the part after the final cut is added below.
            do
            {
                position = valuesString.IndexOf(separator, position);
                if (position >= 0 && !insideQuotes[position])
                {
                    values.Add(valuesString.Substring(lastSeparator + 1, position - lastSeparator - 1).Trim().Trim(new char[]
                    {
                        '"'
                    }));
                    lastSeparator = position;
                }
                if (position >= 0)
                {
                    if (position < valuesString.Length - 1)
                    {
                        position++;
                    }
                }
            }
            while (position >= 0 && position < valuesString.Length - 1);
            values.Add(valuesString.Substring(lastSeparator + 1).Trim().Trim(new char[]
            {
                '"'
            }));
            return values.ToArray();
        }

        /// <summary>
        /// Turns a Name=H;frequency;samples line into history settings for a variable already in
        /// sv.Variables. Lines for unknown names, or whose frequency or sample count is not a
        /// number, are ignored, and a line with fewer than three parts throws. The name is used as
        /// written, with quotes kept, which matches the unquoted names Export2VAR writes in this
        /// section.
        /// </summary>
        private void ManageDatalogging(string line)
        {
            string key = this.GetItem(line);
            if (this.sv.Variables.ContainsKey(key))
            {
                string[] values = this.GetValue(line).Split(new char[]
                {
                    ';'
                });
                File2CF.DataLoggingType dataLoggingType;
                if (values[0] == "H")
                {
                    dataLoggingType = File2CF.DataLoggingType.Time;
                }
                else
                {
                    dataLoggingType = File2CF.DataLoggingType.Variation;
                }
                double frequency;
                double samples;
                if (double.TryParse(values[1], out frequency) && double.TryParse(values[2], out samples))
                {
                    SVVariable variable = this.sv.Variables[key];
                    variable.History = true;
                    // The frequency snaps up to the next allowed value, and the requested span,
                    // frequency times samples, snaps through GetValidDepth. For H;60;1440 the span
                    // 86400 becomes 604800 at frequency 60. For H;5;5000000 the span 25000000
                    // first maps to 31104000, which frequency 5 may not use, so it steps down to
                    // 5184000.
                    if (dataLoggingType == File2CF.DataLoggingType.Time)
                    {
                        variable.HistoryFrequency = this.GetValidFreq((int)frequency);
                        variable.HistoryDepth = this.GetValidDepth((int)(frequency * samples), variable.HistoryFrequency);
                        variable.HistoryVariation = 0;
                    }
                    else
                    {
                        // Other markers get a fixed frequency of 300 and the largest depth that
                        // 300 allows. int.MaxValue maps to the last depth, which 300 may not use,
                        // so the result is 15552000. Both numbers must still parse, although
                        // neither is used here.
                        variable.HistoryFrequency = 300;
                        variable.HistoryDepth = this.GetValidDepth(2147483647, variable.HistoryFrequency);
                        variable.HistoryVariation = 0;
                    }
                    variable.HACCP = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first depth not smaller than the request, or the last index
        /// when the request exceeds them all. For example, 1000000 gives 1, and 0 or a negative
        /// value gives 0.
        /// </summary>
        private int GetValidDepthIndex(int depth)
        {
            int i;
            for (i = 0; i < this.availableDepths.Length - 1; i++)
            {
                if (this.availableDepths[i] >= depth)
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Snaps a depth upward without consulting the availability table.
        /// </summary>
        private int GetValidDepth(int depth)
        {
            return this.availableDepths[this.GetValidDepthIndex(depth)];
        }

        /// <summary>
        /// Snaps the depth upward. If the availability table forbids that depth with the snapped
        /// frequency, it steps to smaller depths until an allowed pair is found. Index 0 is
        /// returned without a check, and the current table allows it with every frequency because
        /// its first row is all true.
        /// </summary>
        private int GetValidDepth(int depth, int freq)
        {
            int depthIndex = this.GetValidDepthIndex(depth);
            int validFreqIndex = this.GetValidFreqIndex(freq);
            if (this.availability[depthIndex, validFreqIndex])
            {
                return this.availableDepths[depthIndex];
            }
            while (depthIndex > 0)
            {
                depthIndex--;
                if (this.availability[depthIndex, validFreqIndex])
                {
                    break;
                }
            }
            return this.availableDepths[depthIndex];
        }

        /// <summary>
        /// Returns the index of the first frequency not smaller than the request, or the last
        /// index. For example, 7 gives index 1 (10), 5000 gives the last index (3600), and 0 gives
        /// index 0 (5).
        /// </summary>
        private int GetValidFreqIndex(int freq)
        {
            int i;
            for (i = 0; i < this.availableFreq.Length - 1; i++)
            {
                if (this.availableFreq[i] >= freq)
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Snaps a frequency upward without consulting the availability table.
        /// </summary>
        private int GetValidFreq(int freq)
        {
            return this.availableFreq[this.GetValidFreqIndex(freq)];
        }

        /// <summary>
        /// Snaps the frequency upward and, when the table forbids that pair, steps only to lower
        /// frequencies. It returns index 0 when the search reaches it, without checking that pair.
        /// </summary>
        private int GetValidFreq(int freq, int depth)
        {
            int validDepthIndex = this.GetValidDepthIndex(depth);
            int freqIndex = this.GetValidFreqIndex(freq);
            if (this.availability[validDepthIndex, freqIndex])
            {
                return this.availableFreq[freqIndex];
            }
            while (freqIndex > 0)
            {
                freqIndex--;
                if (this.availability[validDepthIndex, freqIndex])
                {
                    break;
                }
            }
            return this.availableFreq[freqIndex];
        }

        /// <summary>
        /// Handles one [UnitTInfo] directive by its prefix: UnitTDescription sets device.HWType,
        /// HWid sets sv.HardwareID (0 if not an integer), and SWver sets sv.SoftwareVersion. SWid,
        /// DefaultVar, VarListFormat and InheritFrom are accepted and dropped; ImportVAR has
        /// already followed InheritFrom. Anything else is logged and skipped.
        /// </summary>
        private void ManageUnitTInfo(string varFilename, string line)
        {
            if (line.StartsWith("UnitTDescription"))
            {
                this.device.HWType = this.GetValue(line);
                return;
            }
            if (line.StartsWith("HWid"))
            {
                this.sv.HardwareID = this.GetIntValue(line);
                return;
            }
            if (line.StartsWith("SWid"))
            {
                this.DoNothing();
                return;
            }
            if (line.StartsWith("SWver"))
            {
                this.sv.SoftwareVersion = this.GetValue(line);
                return;
            }
            if (line.StartsWith("DefaultVar"))
            {
                this.DoNothing();
                return;
            }
            if (line.StartsWith("VarListFormat"))
            {
                this.DoNothing();
                return;
            }
            if (line.StartsWith("InheritFrom"))
            {
                this.DoNothing();
                return;
            }
            this.WriteLog("Unknown directive on UnitTInfo section. Skipped.");
        }

        /// <summary>
        /// Exports with no extra var.cfg directory; FillTranscodificationLists skips the empty
        /// string.
        /// </summary>
        public bool Export2VAR(string varFilename, File2CT file2ct)
        {
            return this.Export2VAR(string.Empty, varFilename, file2ct);
        }

        /// <summary>
        /// Writes the supervisor variables as a VAR file that ImportVAR can read back: [UnitTInfo],
        /// [VarList], [DataLogging], an empty [SynchClock], and one [Language_XX] section per
        /// language in file2ct. An existing file is deleted first, even a read-only one. On any
        /// exception the writer is closed and the partly written file stays on disk. False is
        /// returned without logging and without setting ThrownEx.
        /// </summary>
        public bool Export2VAR(string varCfgDirectory, string varFilename, File2CT file2ct)
        {
            bool result;
            StreamWriter streamWriter = null;
            try
            {
                // var.cfg is searched in the given directory first, then beside the output file,
                // then in the current directory, unless an earlier call on this instance already
                // loaded the lists.
                this.FillTranscodificationLists(new string[]
                {
                    varCfgDirectory,
                    Path.GetDirectoryName(varFilename),
                    Environment.CurrentDirectory
                });
                if (File.Exists(varFilename))
                {
                    new FileInfo(varFilename).Attributes &= ~FileAttributes.ReadOnly;
                    File.Delete(varFilename);
                }
                // File.CreateText writes UTF-8, which the single-argument ImportVAR reads back.
                streamWriter = File.CreateText(varFilename);
                streamWriter.WriteLine("[UnitTInfo]");
                streamWriter.WriteLine("UnitTDescription=" + this.device.HWType);
                int hardwareID = this.sv.HardwareID;
                streamWriter.WriteLine(string.Format("{0}={1}", "HWid", hardwareID.ToString()));
                streamWriter.WriteLine("SWid=");
                streamWriter.WriteLine("SWver=" + this.sv.SoftwareVersion);
                streamWriter.WriteLine("DefaultVar=");
                // This header documents the field order that the [VarList] lines below follow and
                // that the Idx constants read back; ImportVAR ignores its value.
                streamWriter.WriteLine("VarListFormat= VarName; VType; VAddr; R/W; Descr; MinVal; MaxVal; DefaultVal; MeasUnit; Group; ShortDescr; DetailedDescr");
                streamWriter.WriteLine();
                streamWriter.WriteLine("[VarList]");
                foreach (SVVariable variable in this.sv.Variables.Values)
                {
                    // Texts default to the variable name when file2ct is null or its default
                    // language has no translation 0 for the variable. A null text in a found
                    // translation also keeps that default.
                    string shortDescription = variable.Name;
                    string description = variable.Name;
                    string longDescription = "";
                    if (file2ct != null)
                    {
                        string defaultISO = file2ct.LanguagesDefinition.DefaultISO;
                        if (file2ct.LanguagesDefinition.Languages.ContainsKey(defaultISO) && file2ct.LanguagesDefinition.Languages[defaultISO].Keys.ContainsKey(variable.Name) && file2ct.LanguagesDefinition.Languages[defaultISO].Keys[variable.Name].Translations.ContainsKey(0))
                        {
                            Translation translation = file2ct.LanguagesDefinition.Languages[defaultISO].Keys[variable.Name].Translations[0];
                            if (translation.ShortDescription != null)
                            {
                                shortDescription = translation.ShortDescription;
                            }
                            if (translation.Description != null)
                            {
                                description = translation.Description;
                            }
                            if (translation.LongDescription != null)
                            {
                                longDescription = translation.LongDescription;
                            }
                        }
                    }
                    // Short and normal descriptions are cut to 100 characters; the long
                    // description is written in full.
                    if (shortDescription.Length > 100)
                    {
                        shortDescription = shortDescription.Substring(0, 100);
                    }
                    if (description.Length > 100)
                    {
                        description = description.Substring(0, 100);
                    }
                    List<string> fields = new List<string>();
                    fields.Add("\"" + variable.Name + "\"");
                    // Type and R/W are written as the numeric enum values. Index is written as the
                    // address, so IndexWrite is not exported, and ImportVAR later sets both
                    // indexes from this one value.
                    fields.Add(((int)variable.Type).ToString());
                    fields.Add(variable.Index.ToString());
                    fields.Add(((int)variable.RW).ToString());
                    fields.Add("\"" + description + "\"");
                    // A bound with a reference name is written as that name. Otherwise FormatValue
                    // writes the number in the current culture: Min 215 with FieldFormat 1 and
                    // view format #0.# gives 21.5, which ImportVAR scales back to 215.
                    if (variable.MinRifName != "")
                    {
                        fields.Add("\"" + variable.MinRifName + "\"");
                    }
                    else
                    {
                        fields.Add("\"" + this.FormatValue(variable.Min, variable.FieldFormat, variable.ViewFormat) + "\"");
                    }
                    if (variable.MaxRifName != "")
                    {
                        fields.Add("\"" + variable.MaxRifName + "\"");
                    }
                    else
                    {
                        fields.Add("\"" + this.FormatValue(variable.Max, variable.FieldFormat, variable.ViewFormat) + "\"");
                    }
                    fields.Add("\"" + this.FormatValue(variable.Default, variable.FieldFormat, variable.ViewFormat) + "\"");
                    fields.Add("\"" + this.GetUnitVARFrom2CF(variable.Unit) + "\"");
                    // A CategoryForExport text takes precedence over the category code. Its
                    // semicolons are replaced by spaces, so the field holds no separator.
                    if (string.IsNullOrEmpty(variable.CategoryForExport))
                    {
                        fields.Add("\"" + this.GetCategoryVARFrom2CF(variable.Category) + "\"");
                    }
                    else
                    {
                        fields.Add("\"" + variable.CategoryForExport.Replace(";", " ") + "\"");
                    }
                    fields.Add("\"" + shortDescription + "\"");
                    fields.Add("\"" + longDescription + "\"");
                    streamWriter.WriteLine(string.Join(";", fields.ToArray()));
                }
                streamWriter.WriteLine();
                streamWriter.WriteLine("[DataLogging]");
                // Every logged variable is written as time history (H), regardless of how it was
                // read. HACCP variables are forced to frequency 600 and depth 2592000. The sample
                // count is depth divided by frequency with integer division: 604800 at 60 gives
                // 10080, and ImportVAR multiplies the two back. A frequency of 0 writes 0 samples.
                foreach (SVVariable loggedVariable in this.sv.Variables.Values)
                {
                    if (loggedVariable.History)
                    {
                        int frequency;
                        int depth;
                        if (loggedVariable.HACCP)
                        {
                            frequency = 600;
                            depth = 2592000;
                        }
                        else
                        {
                            frequency = loggedVariable.HistoryFrequency;
                            depth = loggedVariable.HistoryDepth;
                        }
                        List<string> logFields = new List<string>();
                        logFields.Add(loggedVariable.Name + "=H");
                        logFields.Add(frequency.ToString());
                        logFields.Add((frequency > 0 ? depth / frequency : 0).ToString());
                        streamWriter.WriteLine(string.Join(";", logFields.ToArray()));
                    }
                }
                streamWriter.WriteLine();
                streamWriter.WriteLine("[SynchClock]");
                streamWriter.WriteLine();
                // Without file2ct no language sections are written, and the [VarList] descriptions
                // fall back to the variable names.
                if (file2ct != null)
                {
                    foreach (Language language in file2ct.LanguagesDefinition.Languages.Values)
                    {
                        // Each language section lists only keys named like a supervisor variable,
                        // with the texts in the description, short, long order that ManageLanguage
                        // reads.
                        streamWriter.WriteLine("[Language_" + language.ISOName + "]");
                        foreach (SVVariable languageVariable in this.sv.Variables.Values)
                        {
                            if (language.Keys.ContainsKey(languageVariable.Name))
                            {
                                Key key = language.Keys[languageVariable.Name];
                                if (key.Translations.ContainsKey(0))
                                {
                                    streamWriter.WriteLine(languageVariable.Name + "=\"" + key.Translations[0].Description + "\";\"" + key.Translations[0].ShortDescription + "\";\"" + key.Translations[0].LongDescription + "\"");
                                }
                            }
                        }
                        streamWriter.WriteLine();
                    }
                }
                streamWriter.Close();
                result = true;
            }
            catch (Exception)
            {
                if (streamWriter != null)
                {
                    try
                    {
                        streamWriter.Close();
                    }
                    catch
                    {
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the var.cfg name of a category code with trailing underscores removed, or an
        /// empty string for a code that is not listed.
        /// </summary>
        private string GetCategoryVARFrom2CF(int category)
        {
            string result;
            if (this.categoryList.ContainsKey(category))
            {
                result = this.categoryList[category].TrimEnd(new char[]
                {
                    '_'
                });
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns the first alias of a unit code, so "a,b" gives a. An unknown code gives an empty
        /// string, which ImportVAR maps back to 0 unless some alias is empty.
        /// </summary>
        private string GetUnitVARFrom2CF(int unit)
        {
            string result;
            if (this.measureUnitList.ContainsKey(unit))
            {
                result = this.measureUnitList[unit].Split(new char[]
                {
                    ','
                })[0];
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Reverses GetUnformattedValue: divides by 10 to the power of decimals and formats with
        /// the view format in the current culture, e.g. 215 with 1 and #0.# gives 21.5.
        /// </summary>
        private string FormatValue(int value, int decimals, string format)
        {
            double scaledValue = (double)value / Math.Pow(10.0, (double)decimals);
            return scaledValue.ToString(format);
        }

        /// <summary>
        /// Loads the unit and category lists from the first var.cfg found in the given directories,
        /// taken in order, skipping empty or missing ones. The lists are created before the search,
        /// so if no file is found they stay empty and later calls do not search again.
        /// </summary>
        private void FillTranscodificationLists(params string[] dirs)
        {
            if (this.measureUnitList == null)
            {
                this.measureUnitList = new Dictionary<int, string>();
                this.categoryList = new Dictionary<int, string>();
                for (int i = 0; i < dirs.Length; i++)
                {
                    string directory = dirs[i];
                    if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                    {
                        string[] files = Directory.GetFiles(directory, "var.cfg");
                        if (files.Length != 0)
                        {
                            this.ReadTranscodification(files[0]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every Unit and Category element of the XML file, keyed by its _2cfID attribute
        /// with its VarID attribute as the text, and tracks the highest category code. XmlResolver
        /// is null, so external resources such as a DTD are not fetched. A missing attribute, a
        /// non-numeric _2cfID or a repeated ID throws and leaves the lists partly filled.
        /// </summary>
        private void ReadTranscodification(string configFile)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(configFile);
            foreach (XmlNode unitNode in xmlDocument.GetElementsByTagName("Unit"))
            {
                this.measureUnitList.Add(Convert.ToInt32(unitNode.Attributes["_2cfID"].Value), unitNode.Attributes["VarID"].Value);
            }
            foreach (XmlNode categoryNode in xmlDocument.GetElementsByTagName("Category"))
            {
                int categoryCode = Convert.ToInt32(categoryNode.Attributes["_2cfID"].Value);
                this.categoryList.Add(categoryCode, categoryNode.Attributes["VarID"].Value);
                if (categoryCode > this.lastCategoryCode)
                {
                    this.lastCategoryCode = categoryCode;
                }
            }
        }

        /// <summary>
        /// Copies each section of the low-level tree that is present into the matching high-level
        /// object; a null section is skipped and leaves the current state as it is. Collections
        /// other than the device information are filled with Dictionary.Add, so a repeated key
        /// throws. The catch only rethrows so that Load's handler sees the exception, and true is
        /// returned whenever nothing throws.
        /// </summary>
        private bool ExtractRawData(File2CFHelper.LowLevel.File2CF.File2CF file2cf)
        {
            bool result;
            try
            {
                if (file2cf.HEADER != null)
                {
                    this.header.Generator = file2cf.HEADER.GENERATOR;
                    // GENERATION_DATE is read as yyyyMMddHHmmss, the form FillRawData writes; text
                    // that does not fit that form leaves GeneratorDate unchanged.
                    string generationDate = file2cf.HEADER.GENERATION_DATE;
                    try
                    {
                        this.header.GeneratorDate = new DateTime(int.Parse(generationDate.Substring(0, 4)), int.Parse(generationDate.Substring(4, 2)), int.Parse(generationDate.Substring(6, 2)), int.Parse(generationDate.Substring(8, 2)), int.Parse(generationDate.Substring(10, 2)), int.Parse(generationDate.Substring(12, 2)));
                    }
                    catch
                    {
                    }
                }
                if (file2cf.DEVICE_DESCRIPTION != null)
                {
                    this.device.HWType = file2cf.DEVICE_DESCRIPTION.HW_TYPE;
                    // Only the text 1 means big-endian; FillRawData writes 1 or 0 back.
                    this.device.BigEndian = (file2cf.DEVICE_DESCRIPTION.LITTLE_BIG_ENDIAN_CONVENTION == "1");
                    this.device.BiosVer = file2cf.DEVICE_DESCRIPTION.BIOS_VERSION;
                    this.device.BootVer = file2cf.DEVICE_DESCRIPTION.BOOT_VERSION;
                    this.device.FWVer = file2cf.DEVICE_DESCRIPTION.FW_VERSION;
                    this.device.DBVer = file2cf.DEVICE_DESCRIPTION.DB_VERSION;
                    this.device.ProjectName = file2cf.DEVICE_DESCRIPTION.ProjectName;
                    this.device.ProjectGuid = file2cf.DEVICE_DESCRIPTION.ProjectGuid;
                    this.device.ProjectVersion = file2cf.DEVICE_DESCRIPTION.ProjectVersion;
                    this.device.ToolVersion = file2cf.DEVICE_DESCRIPTION.ToolVersion;
                }
                if (file2cf.DEVICE_INFORMATION != null)
                {
                    // Infos and Sections are cleared, so device information from the file replaces
                    // earlier values instead of being merged with them; sections are keyed by ID,
                    // and a repeated ID throws.
                    this.deviceInformation.Infos.Clear();
                    this.deviceInformation.SetInfo(DeviceInformation.Info.WatchdogPosition, file2cf.DEVICE_INFORMATION.WATCHDOG_POSITION);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.WatchdogValue, file2cf.DEVICE_INFORMATION.WATCHDOG_VALUE);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.WatchdogDelay, file2cf.DEVICE_INFORMATION.WATCHDOG_DELAY);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.TestPosition, file2cf.DEVICE_INFORMATION.TEST_POSITION);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.TestRefresh1, file2cf.DEVICE_INFORMATION.TEST_REFRESH_1);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.TestRefresh2, file2cf.DEVICE_INFORMATION.TEST_REFRESH_2);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.WritingTime, file2cf.DEVICE_INFORMATION.WRITING_TIME);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.RamBaseOffset, file2cf.DEVICE_INFORMATION.RAM_BASE_OFFSET);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.EPPCommandAddr, file2cf.DEVICE_INFORMATION.EEP_COMMAND_ADDR);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.EPPCommandValue, file2cf.DEVICE_INFORMATION.EEP_COMMAND_VALUE);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.EPPCommandResultAddr, file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_ADDR);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.EPPCommandResultMask, file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_MASK);
                    this.deviceInformation.SetInfo(DeviceInformation.Info.EPPCommandResultValue, file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_VALUE);
                    if (file2cf.DEVICE_INFORMATION.SECTIONS != null)
                    {
                        this.deviceInformation.Sections.Clear();
                        File2CFHelper.LowLevel.File2CF.SECTION[] rawSections = file2cf.DEVICE_INFORMATION.SECTIONS;
                        for (int i = 0; i < rawSections.Length; i++)
                        {
                            File2CFHelper.LowLevel.File2CF.SECTION rawSection = rawSections[i];
                            Section section = new Section
                            {
                                ID = rawSection.ID,
                                ParameterStartAddress = rawSection.START_PARAMETERS_ADDRESS,
                                ParameterLength = rawSection.PARAMETERS_LENGTH
                            };
                            this.deviceInformation.Sections.Add(section.ID, section);
                        }
                    }
                }
                // The three configuration groups share ExtractVariables and differ only in their
                // target dictionary.
                if (file2cf.VARIABLES_DESCRIPTION != null && file2cf.VARIABLES_DESCRIPTION.CONFIGURATIONS != null)
                {
                    this.ExtractVariables(file2cf, file2cf.VARIABLES_DESCRIPTION.CONFIGURATIONS, this.configurations);
                }
                if (file2cf.E2PROM_KEY_SECTION != null && file2cf.E2PROM_KEY_SECTION.CONFIGURATIONS != null)
                {
                    this.ExtractVariables(file2cf, file2cf.E2PROM_KEY_SECTION.CONFIGURATIONS, this.e2PROM_configurations);
                }
                if (file2cf.FILE_TXT_SECTION != null && file2cf.FILE_TXT_SECTION.CONFIGURATIONS != null)
                {
                    this.ExtractVariables(file2cf, file2cf.FILE_TXT_SECTION.CONFIGURATIONS, this.file_txt_configurations);
                }
                // Supervisor data, including the extended ports, is read only when both
                // SV_INFORMATION and SV_VARIABLES exist.
                if (file2cf.SV_INFORMATION != null && file2cf.SV_VARIABLES != null)
                {
                    this.sv.HardwareID = file2cf.SV_INFORMATION.HW_ID;
                    this.sv.OemID = file2cf.SV_INFORMATION.OEM_ID;
                    this.sv.SoftwareVersion = file2cf.SV_INFORMATION.SOFTWARE_VERSION;
                    File2CFHelper.LowLevel.File2CF.SV_VARIABLE[] rawSvVariables = file2cf.SV_VARIABLES;
                    for (int i = 0; i < rawSvVariables.Length; i++)
                    {
                        File2CFHelper.LowLevel.File2CF.SV_VARIABLE rawSvVariable = rawSvVariables[i];
                        // An entry with children adds only its children, each named parent.child
                        // through CreateNewSVVar's prefix; the parent itself is not stored.
                        // FillRawData later writes every variable flat under its dotted name.
                        if (rawSvVariable.SV_VARIABLES != null)
                        {
                            File2CFHelper.LowLevel.File2CF.SV_VARIABLE[] children = rawSvVariable.SV_VARIABLES;
                            for (int j = 0; j < children.Length; j++)
                            {
                                File2CFHelper.LowLevel.File2CF.SV_VARIABLE child = children[j];
                                SVVariable childVariable = this.CreateNewSVVar(child, rawSvVariable.VAR_MNEMONIC_NAME);
                                this.sv.Variables.Add(childVariable.Name, childVariable);
                            }
                        }
                        else
                        {
                            SVVariable svVariable = this.CreateNewSVVar(rawSvVariable, "");
                            this.sv.Variables.Add(svVariable.Name, svVariable);
                        }
                    }
                    // Each port collects its own variables, again with children renamed
                    // parent.child, and is stored under its raw ID. A repeated port ID, or a
                    // repeated name inside one port, throws.
                    if (file2cf.SV_EXTENDED_PORTS != null)
                    {
                        File2CFHelper.LowLevel.File2CF.SV_EXTENDED_PORT[] rawPorts = file2cf.SV_EXTENDED_PORTS;
                        for (int i = 0; i < rawPorts.Length; i++)
                        {
                            File2CFHelper.LowLevel.File2CF.SV_EXTENDED_PORT rawPort = rawPorts[i];
                            SupervisorPort supervisorPort = new SupervisorPort(rawPort.ID);
                            File2CFHelper.LowLevel.File2CF.SV_VARIABLE[] rawPortVariables = rawPort.SV_VARIABLES;
                            for (int k = 0; k < rawPortVariables.Length; k++)
                            {
                                File2CFHelper.LowLevel.File2CF.SV_VARIABLE rawPortVariable = rawPortVariables[k];
                                if (rawPortVariable.SV_VARIABLES != null)
                                {
                                    File2CFHelper.LowLevel.File2CF.SV_VARIABLE[] portChildren = rawPortVariable.SV_VARIABLES;
                                    for (int j = 0; j < portChildren.Length; j++)
                                    {
                                        File2CFHelper.LowLevel.File2CF.SV_VARIABLE portChild = portChildren[j];
                                        SVVariable portChildVariable = this.CreateNewSVVar(portChild, rawPortVariable.VAR_MNEMONIC_NAME);
                                        supervisorPort.Variables.Add(portChildVariable.Name, portChildVariable);
                                    }
                                }
                                else
                                {
                                    SVVariable portVariable = this.CreateNewSVVar(rawPortVariable, "");
                                    supervisorPort.Variables.Add(portVariable.Name, portVariable);
                                }
                            }
                            supervisorPort.Crc = rawPort.CRC;
                            this.svPorts.Add(rawPort.ID, supervisorPort);
                        }
                    }
                }
                // LON header values are copied only when the section has a variable list;
                // variables are keyed by their Name, and the integer-to-enum casts accept any
                // number.
                if (file2cf.LON_SECTION != null)
                {
                    if (file2cf.LON_SECTION.LON_VARIABLES != null)
                    {
                        this.lon.BootID = file2cf.LON_SECTION.BOOT_ID;
                        this.lon.DriverType = file2cf.LON_SECTION.DRIVER_TYPE;
                        this.lon.FlashSignature = file2cf.LON_SECTION.FLASH_SIGNATURE;
                        this.lon.NeuronType = file2cf.LON_SECTION.NEURON_TYPE;
                        this.lon.NodeSDString = file2cf.LON_SECTION.NODE_SD_STRING;
                        this.lon.SpID = file2cf.LON_SECTION.SPID;
                        this.lon.SystemImage = file2cf.LON_SECTION.SYSTEM_IMAGE;
                        File2CFHelper.LowLevel.File2CF.LON_VARIABLE[] rawLonVariables = file2cf.LON_SECTION.LON_VARIABLES;
                        for (int i = 0; i < rawLonVariables.Length; i++)
                        {
                            File2CFHelper.LowLevel.File2CF.LON_VARIABLE rawLonVariable = rawLonVariables[i];
                            LonVariable lonVariable = new LonVariable(rawLonVariable.SYMBOLIC_NAME)
                            {
                                PriberoIndex = rawLonVariable.PRIBERO_INDEX,
                                PriberoType = rawLonVariable.PRIBERO_TYPE,
                                PriberoRW = (LonVariable.LonPriberoRWOptions)rawLonVariable.PRIBERO_RW,
                                PriberoConversionFactor = rawLonVariable.PRIBERO_CONVERSION_FACTOR,
                                MeasurementUnit = (LonVariable.MeasurementUnitOptions)rawLonVariable.MEASUREMENT_UNIT,
                                DescriptionKey = rawLonVariable.LANGUAGE_DESCRIPTION_KEY,
                                Description = rawLonVariable.LON_DESCRIPTION,
                                NvDirection = rawLonVariable.NV_DIRECTION,
                                NvName = rawLonVariable.NV_NAME,
                                NvType = rawLonVariable.NV_TYPE,
                                NvVirtualDigitalBitIndex = rawLonVariable.NV_VIR_DIG_BIT_INDEX,
                                NvVirtualDigitalName = rawLonVariable.NV_VIR_DIG_NAME
                            };
                            this.lon.Variables.Add(lonVariable.Name, lonVariable);
                        }
                    }
                }
                if (file2cf.BACNET_SECTION != null && file2cf.BACNET_SECTION.BACNET_VARIABLES != null)
                {
                    File2CFHelper.LowLevel.File2CF.BACNET_VARIABLE[] rawBacNetVariables = file2cf.BACNET_SECTION.BACNET_VARIABLES;
                    for (int i = 0; i < rawBacNetVariables.Length; i++)
                    {
                        File2CFHelper.LowLevel.File2CF.BACNET_VARIABLE rawBacNetVariable = rawBacNetVariables[i];
                        // The object type text is parsed as an enum name, ignoring case. A name
                        // that BacNetObjectType does not define throws and fails the whole Load.
                        BacNetVariable bacNetVariable = new BacNetVariable(rawBacNetVariable.REAL_NAME)
                        {
                            ObjectType = (BacNetVariable.BacNetObjectType)Enum.Parse(typeof(BacNetVariable.BacNetObjectType), rawBacNetVariable.OBJECT_TYPE, true),
                            ObjectInstance = rawBacNetVariable.OBJECT_INSTANCE,
                            ObjectName = rawBacNetVariable.OBJECT_NAME,
                            ObjectDescription = rawBacNetVariable.OBJECT_DESCRIPTION,
                            Units = rawBacNetVariable.UNITS,
                            CommunicationDirection = rawBacNetVariable.COMMUNICATION_DIRECTION,
                            COVIncrement = rawBacNetVariable.COV_INCREMENT
                        };
                        this.bacNet.Variables.Add(bacNetVariable.RealName, bacNetVariable);
                    }
                }
                // Checksums are keyed by Id, and the raw length is widened to int.
                if (file2cf.E2PROM_INFORMATION != null && file2cf.E2PROM_INFORMATION.CHECKSUMS != null)
                {
                    File2CFHelper.LowLevel.File2CF.CHECKSUM[] rawE2promChecksums = file2cf.E2PROM_INFORMATION.CHECKSUMS;
                    for (int i = 0; i < rawE2promChecksums.Length; i++)
                    {
                        File2CFHelper.LowLevel.File2CF.CHECKSUM rawChecksum = rawE2promChecksums[i];
                        File2CFHelper.HighLevel.CF.Checksum checksum = new File2CFHelper.HighLevel.CF.Checksum
                        {
                            Id = rawChecksum.ID,
                            ParametersAddress = rawChecksum.START_PARAMETERS_ADDRESS,
                            ParametersLength = rawChecksum.PARAMETERS_LENGTH,
                            ChecksumAddress = rawChecksum.CHECKSUM_ADDRESS,
                            ChecksumLength = (int)rawChecksum.CHECKSUM_LENGTH
                        };
                        this.e2PROM_informations.Checksums.Add(checksum.Id, checksum);
                    }
                }
                if (file2cf.FILE_TXT_INFORMATION != null && file2cf.FILE_TXT_INFORMATION.CHECKSUMS != null)
                {
                    File2CFHelper.LowLevel.File2CF.CHECKSUM[] rawFileTxtChecksums = file2cf.FILE_TXT_INFORMATION.CHECKSUMS;
                    for (int i = 0; i < rawFileTxtChecksums.Length; i++)
                    {
                        File2CFHelper.LowLevel.File2CF.CHECKSUM rawChecksum = rawFileTxtChecksums[i];
                        File2CFHelper.HighLevel.CF.Checksum checksum = new File2CFHelper.HighLevel.CF.Checksum
                        {
                            Id = rawChecksum.ID,
                            ParametersAddress = rawChecksum.START_PARAMETERS_ADDRESS,
                            ParametersLength = rawChecksum.PARAMETERS_LENGTH,
                            ChecksumAddress = rawChecksum.CHECKSUM_ADDRESS,
                            ChecksumLength = (int)rawChecksum.CHECKSUM_LENGTH
                        };
                        this.file_txt_informations.Checksums.Add(checksum.Id, checksum);
                    }
                }
                if (file2cf.VARIABLE_RULES != null && file2cf.VARIABLE_RULES.RULES != null)
                {
                    File2CFHelper.LowLevel.File2CF.RULE[] rawRules = file2cf.VARIABLE_RULES.RULES;
                    for (int i = 0; i < rawRules.Length; i++)
                    {
                        File2CFHelper.LowLevel.File2CF.RULE rawRule = rawRules[i];
                        File2CFHelper.HighLevel.CF.Rule rule = new File2CFHelper.HighLevel.CF.Rule();
                        rule.Source = rawRule.CODE;
                        // Type names are stored without the System prefix, so Int32 becomes
                        // System.Int32. Type.GetType returns null for a name it cannot resolve.
                        rule.ReturnType = Type.GetType("System." + rawRule.RETURN_TYPE);
                        rule.Name = rawRule.NAME;
                        if (rawRule.RULE_PARAMS != null)
                        {
                            File2CFHelper.LowLevel.File2CF.RULE_PARAM[] rawRuleParams = rawRule.RULE_PARAMS;
                            for (int j = 0; j < rawRuleParams.Length; j++)
                            {
                                File2CFHelper.LowLevel.File2CF.RULE_PARAM rawRuleParam = rawRuleParams[j];
                                File2CFHelper.HighLevel.CF.RulePar rulePar = new File2CFHelper.HighLevel.CF.RulePar
                                {
                                    ID = rawRuleParam.ID,
                                    ParType = Type.GetType("System." + rawRuleParam.TYPE)
                                };
                                rule.Pars.Add(rulePar.ID, rulePar);
                            }
                        }
                        // Rules are keyed by name, so a repeated name throws.
                        this.rules.Add(rule.Name, rule);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Adds each configuration, its categories and their variables to the given dictionary,
        /// keyed by name. An entry with nested VARIABLES contributes only its children, which
        /// CreateNewVar links to that parent. A name repeated within one level throws.
        /// </summary>
        private void ExtractVariables(File2CFHelper.LowLevel.File2CF.File2CF file2cf, File2CFHelper.LowLevel.File2CF.CONFIGURATION[] configs, Dictionary<string, Configuration> configurations)
        {
            for (int i = 0; i < configs.Length; i++)
            {
                File2CFHelper.LowLevel.File2CF.CONFIGURATION rawConfiguration = configs[i];
                Configuration configuration = new Configuration(rawConfiguration.NAME)
                {
                    Size = rawConfiguration.SIZE
                };
                configurations.Add(configuration.Name, configuration);
                if (rawConfiguration.CATEGORIES != null)
                {
                    File2CFHelper.LowLevel.File2CF.CATEGORY[] rawCategories = rawConfiguration.CATEGORIES;
                    for (int j = 0; j < rawCategories.Length; j++)
                    {
                        File2CFHelper.LowLevel.File2CF.CATEGORY rawCategory = rawCategories[j];
                        Category category = new Category(rawCategory.NAME)
                        {
                            TrasnlationKey = rawCategory.LANGUAGE_KEY
                        };
                        configuration.Categories.Add(category.Name, category);
                        if (rawCategory.VARIABLES != null)
                        {
                            File2CFHelper.LowLevel.File2CF.VARIABLE[] rawVariables = rawCategory.VARIABLES;
                            for (int k = 0; k < rawVariables.Length; k++)
                            {
                                File2CFHelper.LowLevel.File2CF.VARIABLE rawVariable = rawVariables[k];
                                if (rawVariable.VARIABLES != null)
                                {
                                    File2CFHelper.LowLevel.File2CF.VARIABLE[] children = rawVariable.VARIABLES;
                                    for (int l = 0; l < children.Length; l++)
                                    {
                                        File2CFHelper.LowLevel.File2CF.VARIABLE child = children[l];
                                        File2CF.CreateNewVar(category, child, rawVariable);
                                    }
                                }
                                else
                                {
                                    File2CF.CreateNewVar(category, rawVariable, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Variable from one raw entry and adds it to the category under its name.
        /// Visibility, uploadability and first-startup state each take both their current and their
        /// default value from the raw default byte. Boolean flags are true only when the raw value
        /// is 1.
        /// </summary>
        private static void CreateNewVar(Category category, File2CFHelper.LowLevel.File2CF.VARIABLE var, File2CFHelper.LowLevel.File2CF.VARIABLE varFather)
        {
            Variable variable = new Variable(var.VAR_MNEMONIC_NAME)
            {
                AccessLevel = var.ACCESS_LEVEL,
                Address = var.VAR_ADDRESS,
                Alarm = (var.VAR_ALARM == 1),
                AlarmResetable = (var.VAR_ALARM_RESET == 1),
                BitPosition = var.VAR_BIT_POSITION,
                Channel = var.VAR_CHANNEL,
                Default = var.VAR_DEFAULT_VALUE,
                Description = var.VARIABLE_DESCRIPTION,
                DescriptionKey = var.LANGUAGE_DESCRIPTION_KEY,
                Dimension = var.VAR_DIMENSION,
                FieldFormat = var.VAR_FIELD_FORMAT,
                Force = (var.VAR_FORCE == 1),
                IO = (VarIO)var.VAR_INPUT_OUTPUT,
                Length = var.VAR_LENGTH,
                Max = var.VAR_MAX,
                Min = var.VAR_MIN,
                MaxRif = var.VAR_MAX_RIF_NAME,
                MinRif = var.VAR_MIN_RIF_NAME,
                Order = var.VAR_ORDER,
                ReadSeq = var.VAR_READ_SEQUENCE,
                WriteSeq = var.VAR_WRITE_SEQUENCE,
                RW = (VarRW)var.VAR_RW,
                Signed = (var.SIGNED_UNSIGNED == 1),
                Items = var.VAR_ITEMS,
                ItemsBases = var.VAR_ITEMS_BASES,
                Type = (VarType)var.VAR_TYPE,
                ViewFormat = var.VAR_VIS_FORMAT,
                Virtualizable = (var.VAR_VIRTUALIZATION == 1),
                Visibility = (VarVisibility)var.VAR_DEFAULT_VISIBILITY,
                VisibilityAddress = var.VAR_VISIBILITY_ADDRESS,
                VisibilityLength = var.VAR_VISIBILITY_LENGTH,
                VisibilityBitPosition = var.VAR_VISIBILITY_BITPOSITION,
                VisibilityDefault = (VarVisibility)var.VAR_DEFAULT_VISIBILITY,
                Uploadability = (VarUploadability)var.VAR_DEFAULT_UPLOADABILITY,
                UploadabilityAddress = var.VAR_UPLOADABILITY_ADDRESS,
                UploadabilityLength = var.VAR_UPLOADABILITY_LENGTH,
                UploadabilityBitPosition = var.VAR_UPLOADABILITY_BITPOSITION,
                UploadabilityDefault = (VarUploadability)var.VAR_DEFAULT_UPLOADABILITY,
                FirstStartup = (VarFirstStartup)var.VAR_DEFAULT_BOOT_VISIBILITY,
                FirstStartupAddress = var.VAR_BOOT_VISIBILITY_ADDRESS,
                FirstStartupLength = var.VAR_BOOT_VISIBILITY_LENGTH,
                FirstStartupBitPosition = var.VAR_BOOT_VISIBILITY_BITPOSITION,
                FirstStartupDefault = (VarFirstStartup)var.VAR_DEFAULT_BOOT_VISIBILITY,
                Volatile = (var.VAR_VOLATILE == 1),
                EasyIndex = var.VAR_EZ_INDEX
            };
            if (varFather != null)
            {
                variable.Father = varFather.VAR_MNEMONIC_NAME;
                variable.Name = var.VAR_MNEMONIC_NAME;
                // A child whose visibility address is -1 takes its visibility address, bit, length
                // and default from its parent. Its state is Hided when the parent's default is 0;
                // otherwise it is Visible when its own default is 1, and ReadOnly for any other
                // value.
                if (var.VAR_VISIBILITY_ADDRESS == -1)
                {
                    variable.Visibility = ((varFather.VAR_DEFAULT_VISIBILITY == 0) ? VarVisibility.Hided : ((var.VAR_DEFAULT_VISIBILITY == 1) ? VarVisibility.Visible : VarVisibility.ReadOnly));
                    variable.VisibilityAddress = varFather.VAR_VISIBILITY_ADDRESS;
                    variable.VisibilityBitPosition = varFather.VAR_VISIBILITY_BITPOSITION;
                    variable.VisibilityLength = varFather.VAR_VISIBILITY_LENGTH;
                    variable.VisibilityDefault = (VarVisibility)varFather.VAR_DEFAULT_VISIBILITY;
                }
            }
            // Function type 0 means File; any other value means UserGroups.
            variable.FunctionType = ((var.VAR_FUNCTION_TYPE == 0) ? VarFunctionType.File : VarFunctionType.UserGroups);
            // Each evaluation block present becomes an Evaluation whose parameters are keyed by
            // name, so two parameters with the same name throw.
            if (var.EVALUATE_READ_CODE != null)
            {
                Evaluation readEvaluation = new Evaluation();
                readEvaluation.Name = var.EVALUATE_READ_CODE.NAME;
                File2CFHelper.LowLevel.File2CF.PARAM[] readParams = var.EVALUATE_READ_CODE.PARAMS;
                for (int i = 0; i < readParams.Length; i++)
                {
                    File2CFHelper.LowLevel.File2CF.PARAM rawParameter = readParams[i];
                    Parameter parameter = new Parameter
                    {
                        Name = rawParameter.NAME,
                        Value = rawParameter.VALUE
                    };
                    readEvaluation.Parameters.Add(parameter.Name, parameter);
                }
                variable.EvaluateReadCode = readEvaluation;
            }
            if (var.EVALUATE_WRITE_CODE != null)
            {
                Evaluation writeEvaluation = new Evaluation();
                writeEvaluation.Name = var.EVALUATE_WRITE_CODE.NAME;
                File2CFHelper.LowLevel.File2CF.PARAM[] writeParams = var.EVALUATE_WRITE_CODE.PARAMS;
                for (int i = 0; i < writeParams.Length; i++)
                {
                    File2CFHelper.LowLevel.File2CF.PARAM rawParameter = writeParams[i];
                    Parameter parameter = new Parameter
                    {
                        Name = rawParameter.NAME,
                        Value = rawParameter.VALUE
                    };
                    writeEvaluation.Parameters.Add(parameter.Name, parameter);
                }
                variable.EvaluateWriteCode = writeEvaluation;
            }
            if (var.EVALUATE_RAW_WRITE_CODE != null)
            {
                Evaluation rawWriteEvaluation = new Evaluation();
                rawWriteEvaluation.Name = var.EVALUATE_RAW_WRITE_CODE.NAME;
                File2CFHelper.LowLevel.File2CF.PARAM[] rawWriteParams = var.EVALUATE_RAW_WRITE_CODE.PARAMS;
                for (int i = 0; i < rawWriteParams.Length; i++)
                {
                    File2CFHelper.LowLevel.File2CF.PARAM rawParameter = rawWriteParams[i];
                    Parameter parameter = new Parameter
                    {
                        Name = rawParameter.NAME,
                        Value = rawParameter.VALUE
                    };
                    rawWriteEvaluation.Parameters.Add(parameter.Name, parameter);
                }
                variable.EvaluateRawWriteCode = rawWriteEvaluation;
            }
            category.Variables.Add(variable.Name, variable);
        }

        /// <summary>
        /// Builds a supervisor variable named prefix.name when a prefix is given, so prefix P and
        /// name V give P.V. A length of 0 falls back to the dimension, and the custom category and
        /// unit are set only when not empty.
        /// </summary>
        private SVVariable CreateNewSVVar(File2CFHelper.LowLevel.File2CF.SV_VARIABLE var, string prefix)
        {
            if (prefix != "")
            {
                prefix += ".";
            }
            SVVariable variable = new SVVariable(prefix + var.VAR_MNEMONIC_NAME)
            {
                BitPosition = var.VAR_BIT_POSITION,
                Category = var.VAR_CATEGORY,
                Default = var.VAR_DEFAULT_VALUE,
                DescriptionKey = var.LANGUAGE_DESCRIPTION_KEY,
                Dimension = var.VAR_DIMENSION,
                FieldFormat = var.VAR_FIELD_FORMAT,
                HACCP = (var.VAR_HACCP == 1),
                History = (var.VAR_HISTORY == 1),
                HistoryDepth = var.VAR_HISTORY_DEPTH,
                HistoryFrequency = var.VAR_HISTORY_FREQUENCY,
                HistoryVariation = var.VAR_HISTORY_VARIATION,
                Index = var.VAR_INDEX,
                IndexWrite = var.VAR_INDEX_WRITE,
                Length = ((var.VAR_LENGTH == 0) ? var.VAR_DIMENSION : var.VAR_LENGTH),
                Max = var.VAR_MAX,
                MaxRifName = var.VAR_MAX_RIF_NAME,
                Min = var.VAR_MIN,
                MinRifName = var.VAR_MIN_RIF_NAME,
                Priority = var.VAR_PRIORITY,
                Relay = (var.VAR_RELAY == 1),
                RW = (SVVarRW)var.VAR_RW,
                Signed = (var.SIGNED_UNSIGNED == 1),
                Type = (SVVarType)var.VAR_TYPE,
                Unit = var.VAR_UNIT,
                ViewFormat = var.VAR_VIS_FORMAT,
                Visibility = var.VAR_VISIBILITY
            };
            if (!string.IsNullOrEmpty(var.CUSTOMCAT))
            {
                variable.CustomCategory = var.CUSTOMCAT;
            }
            if (!string.IsNullOrEmpty(var.CUSTOMUNIT))
            {
                variable.CustomUnit = var.CUSTOMUNIT;
            }
            return variable;
        }

        /// <summary>
        /// Rebuilds the whole low-level tree from the current state. Unlike ExtractRawData, it
        /// creates every section even when empty. Each array is sized from its dictionary's Count
        /// and filled in enumeration order. Many numbers are cast to byte, so they must stay within
        /// 0 to 255 to be written as held.
        /// </summary>
        private bool FillRawData(File2CFHelper.LowLevel.File2CF.File2CF file2cf)
        {
            file2cf.HEADER = new File2CFHelper.LowLevel.File2CF.Header();
            file2cf.HEADER.SCHEMA_VERSION = this.header.SchemaVer;
            file2cf.HEADER.GENERATOR = this.header.Generator;
            // Written as yyyyMMddHHmmss, the form ExtractRawData parses back.
            file2cf.HEADER.GENERATION_DATE = this.header.GeneratorDate.ToString("yyyyMMddHHmmss");
            file2cf.DEVICE_DESCRIPTION = new File2CFHelper.LowLevel.File2CF.Device_Description();
            file2cf.DEVICE_DESCRIPTION.HW_TYPE = this.device.HWType;
            file2cf.DEVICE_DESCRIPTION.LITTLE_BIG_ENDIAN_CONVENTION = (this.device.BigEndian ? "1" : "0");
            file2cf.DEVICE_DESCRIPTION.BIOS_VERSION = this.device.BiosVer;
            file2cf.DEVICE_DESCRIPTION.BOOT_VERSION = this.device.BootVer;
            file2cf.DEVICE_DESCRIPTION.FW_VERSION = this.device.FWVer;
            file2cf.DEVICE_DESCRIPTION.DB_VERSION = this.device.DBVer;
            file2cf.DEVICE_DESCRIPTION.ProjectName = this.device.ProjectName;
            file2cf.DEVICE_DESCRIPTION.ProjectVersion = this.device.ProjectVersion;
            file2cf.DEVICE_DESCRIPTION.ProjectGuid = this.device.ProjectGuid;
            file2cf.DEVICE_DESCRIPTION.ToolVersion = this.device.ToolVersion;
            file2cf.DEVICE_INFORMATION = new File2CFHelper.LowLevel.File2CF.Device_Information();
            // WATCHDOG_POSITION is assigned only when GetInfo gives non-empty text; the other
            // entries are always assigned.
            string info = this.deviceInformation.GetInfo(DeviceInformation.Info.WatchdogPosition);
            if (info != "")
            {
                file2cf.DEVICE_INFORMATION.WATCHDOG_POSITION = info;
            }
            file2cf.DEVICE_INFORMATION.WATCHDOG_VALUE = this.deviceInformation.GetInfo(DeviceInformation.Info.WatchdogValue);
            file2cf.DEVICE_INFORMATION.WATCHDOG_DELAY = this.deviceInformation.GetInfo(DeviceInformation.Info.WatchdogDelay);
            file2cf.DEVICE_INFORMATION.TEST_POSITION = this.deviceInformation.GetInfo(DeviceInformation.Info.TestPosition);
            file2cf.DEVICE_INFORMATION.TEST_REFRESH_1 = this.deviceInformation.GetInfo(DeviceInformation.Info.TestRefresh1);
            file2cf.DEVICE_INFORMATION.TEST_REFRESH_2 = this.deviceInformation.GetInfo(DeviceInformation.Info.TestRefresh2);
            file2cf.DEVICE_INFORMATION.WRITING_TIME = this.deviceInformation.GetInfo(DeviceInformation.Info.WritingTime);
            file2cf.DEVICE_INFORMATION.RAM_BASE_OFFSET = this.deviceInformation.GetInfo(DeviceInformation.Info.RamBaseOffset);
            file2cf.DEVICE_INFORMATION.EEP_COMMAND_ADDR = this.deviceInformation.GetInfo(DeviceInformation.Info.EPPCommandAddr);
            file2cf.DEVICE_INFORMATION.EEP_COMMAND_VALUE = this.deviceInformation.GetInfo(DeviceInformation.Info.EPPCommandValue);
            file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_ADDR = this.deviceInformation.GetInfo(DeviceInformation.Info.EPPCommandResultAddr);
            file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_MASK = this.deviceInformation.GetInfo(DeviceInformation.Info.EPPCommandResultMask);
            file2cf.DEVICE_INFORMATION.EEP_COMMAND_RESULT_VALUE = this.deviceInformation.GetInfo(DeviceInformation.Info.EPPCommandResultValue);
            file2cf.DEVICE_INFORMATION.SECTIONS = new File2CFHelper.LowLevel.File2CF.SECTION[this.deviceInformation.Sections.Count];
            int sectionIndex = 0;
            foreach (Section section in this.deviceInformation.Sections.Values)
            {
                file2cf.DEVICE_INFORMATION.SECTIONS[sectionIndex] = new File2CFHelper.LowLevel.File2CF.SECTION();
                file2cf.DEVICE_INFORMATION.SECTIONS[sectionIndex].ID = section.ID;
                file2cf.DEVICE_INFORMATION.SECTIONS[sectionIndex].START_PARAMETERS_ADDRESS = section.ParameterStartAddress;
                file2cf.DEVICE_INFORMATION.SECTIONS[sectionIndex].PARAMETERS_LENGTH = section.ParameterLength;
                sectionIndex++;
            }
            // The three configuration groups are written by FillVariables into arrays sized from
            // their dictionaries.
            file2cf.VARIABLES_DESCRIPTION = new File2CFHelper.LowLevel.File2CF.Variable_Description();
            file2cf.VARIABLES_DESCRIPTION.CONFIGURATIONS = new File2CFHelper.LowLevel.File2CF.CONFIGURATION[this.configurations.Count];
            this.FillVariables(file2cf, this.configurations, file2cf.VARIABLES_DESCRIPTION.CONFIGURATIONS);
            file2cf.SV_INFORMATION = new File2CFHelper.LowLevel.File2CF.SV_Information();
            file2cf.SV_INFORMATION.HW_ID = this.sv.HardwareID;
            file2cf.SV_INFORMATION.OEM_ID = this.sv.OemID;
            file2cf.SV_INFORMATION.SOFTWARE_VERSION = this.sv.SoftwareVersion;
            file2cf.SV_VARIABLES = new File2CFHelper.LowLevel.File2CF.SV_VARIABLE[this.sv.Variables.Count];
            int svIndex = 0;
            foreach (SVVariable variable in this.sv.Variables.Values)
            {
                File2CFHelper.LowLevel.File2CF.SV_VARIABLE rawVariable = new File2CFHelper.LowLevel.File2CF.SV_VARIABLE();
                rawVariable.LANGUAGE_DESCRIPTION_KEY = variable.DescriptionKey;
                rawVariable.SIGNED_UNSIGNED = (byte)(variable.Signed ? 1 : 0);
                rawVariable.VAR_BIT_POSITION = (byte)variable.BitPosition;
                rawVariable.VAR_CATEGORY = variable.Category;
                rawVariable.VAR_DEFAULT_VALUE = variable.Default;
                rawVariable.VAR_DIMENSION = (byte)variable.Dimension;
                rawVariable.VAR_FIELD_FORMAT = (byte)variable.FieldFormat;
                rawVariable.VAR_HACCP = (variable.HACCP ? 1 : 0);
                rawVariable.VAR_HISTORY = (variable.History ? 1 : 0);
                rawVariable.VAR_HISTORY_DEPTH = variable.HistoryDepth;
                rawVariable.VAR_HISTORY_FREQUENCY = variable.HistoryFrequency;
                rawVariable.VAR_HISTORY_VARIATION = variable.HistoryVariation;
                rawVariable.VAR_INDEX = variable.Index;
                rawVariable.VAR_INDEX_WRITE = variable.IndexWrite;
                rawVariable.VAR_LENGTH = (byte)variable.Length;
                // Max and Min are copied only when at least one of them is non-zero; otherwise the
                // raw entry keeps the values SV_VARIABLE starts with.
                if (variable.Max != 0 || variable.Min != 0)
                {
                    rawVariable.VAR_MAX = variable.Max;
                    rawVariable.VAR_MIN = variable.Min;
                }
                rawVariable.VAR_MAX_RIF_NAME = variable.MaxRifName;
                rawVariable.VAR_MIN_RIF_NAME = variable.MinRifName;
                rawVariable.VAR_MNEMONIC_NAME = variable.Name;
                rawVariable.VAR_PRIORITY = variable.Priority;
                rawVariable.VAR_RELAY = (variable.Relay ? 1 : 0);
                rawVariable.VAR_RW = (byte)variable.RW;
                rawVariable.VAR_TYPE = (byte)variable.Type;
                rawVariable.VAR_UNIT = variable.Unit;
                rawVariable.VAR_VIS_FORMAT = variable.ViewFormat;
                rawVariable.VAR_VISIBILITY = variable.Visibility;
                if (!string.IsNullOrEmpty(variable.CustomCategory))
                {
                    rawVariable.CUSTOMCAT = variable.CustomCategory;
                }
                if (!string.IsNullOrEmpty(variable.CustomUnit))
                {
                    rawVariable.CUSTOMUNIT = variable.CustomUnit;
                }
                file2cf.SV_VARIABLES[svIndex] = rawVariable;
                svIndex++;
            }
            file2cf.SV_EXTENDED_PORTS = new File2CFHelper.LowLevel.File2CF.SV_EXTENDED_PORT[this.svPorts.Count];
            int portIndex = 0;
            // Each port's variables are written field by field in the same way as the main
            // supervisor list, under the port's own ID and CRC.
            foreach (SupervisorPort port in this.svPorts.Values)
            {
                File2CFHelper.LowLevel.File2CF.SV_EXTENDED_PORT rawPort = new File2CFHelper.LowLevel.File2CF.SV_EXTENDED_PORT();
                rawPort.ID = port.ID;
                rawPort.CRC = port.Crc;
                rawPort.SV_VARIABLES = new File2CFHelper.LowLevel.File2CF.SV_VARIABLE[port.Variables.Count];
                int portVariableIndex = 0;
                foreach (SVVariable portVariable in port.Variables.Values)
                {
                    File2CFHelper.LowLevel.File2CF.SV_VARIABLE rawPortVariable = new File2CFHelper.LowLevel.File2CF.SV_VARIABLE();
                    rawPortVariable.LANGUAGE_DESCRIPTION_KEY = portVariable.DescriptionKey;
                    rawPortVariable.SIGNED_UNSIGNED = (byte)(portVariable.Signed ? 1 : 0);
                    rawPortVariable.VAR_BIT_POSITION = (byte)portVariable.BitPosition;
                    rawPortVariable.VAR_CATEGORY = portVariable.Category;
                    rawPortVariable.VAR_DEFAULT_VALUE = portVariable.Default;
                    rawPortVariable.VAR_DIMENSION = (byte)portVariable.Dimension;
                    rawPortVariable.VAR_FIELD_FORMAT = (byte)portVariable.FieldFormat;
                    rawPortVariable.VAR_HACCP = (portVariable.HACCP ? 1 : 0);
                    rawPortVariable.VAR_HISTORY = (portVariable.History ? 1 : 0);
                    rawPortVariable.VAR_HISTORY_DEPTH = portVariable.HistoryDepth;
                    rawPortVariable.VAR_HISTORY_FREQUENCY = portVariable.HistoryFrequency;
                    rawPortVariable.VAR_HISTORY_VARIATION = portVariable.HistoryVariation;
                    rawPortVariable.VAR_INDEX = portVariable.Index;
                    rawPortVariable.VAR_INDEX_WRITE = portVariable.IndexWrite;
                    rawPortVariable.VAR_LENGTH = (byte)portVariable.Length;
                    if (portVariable.Max != 0 || portVariable.Min != 0)
                    {
                        rawPortVariable.VAR_MAX = portVariable.Max;
                        rawPortVariable.VAR_MIN = portVariable.Min;
                    }
                    rawPortVariable.VAR_MAX_RIF_NAME = portVariable.MaxRifName;
                    rawPortVariable.VAR_MIN_RIF_NAME = portVariable.MinRifName;
                    rawPortVariable.VAR_MNEMONIC_NAME = portVariable.Name;
                    rawPortVariable.VAR_PRIORITY = portVariable.Priority;
                    rawPortVariable.VAR_RELAY = (portVariable.Relay ? 1 : 0);
                    rawPortVariable.VAR_RW = (byte)portVariable.RW;
                    rawPortVariable.VAR_TYPE = (byte)portVariable.Type;
                    rawPortVariable.VAR_UNIT = portVariable.Unit;
                    rawPortVariable.VAR_VIS_FORMAT = portVariable.ViewFormat;
                    rawPortVariable.VAR_VISIBILITY = portVariable.Visibility;
                    if (!string.IsNullOrEmpty(portVariable.CustomCategory))
                    {
                        rawPortVariable.CUSTOMCAT = portVariable.CustomCategory;
                    }
                    if (!string.IsNullOrEmpty(portVariable.CustomUnit))
                    {
                        rawPortVariable.CUSTOMUNIT = portVariable.CustomUnit;
                    }
                    rawPort.SV_VARIABLES[portVariableIndex] = rawPortVariable;
                    portVariableIndex++;
                }
                file2cf.SV_EXTENDED_PORTS[portIndex] = rawPort;
                portIndex++;
            }
            // The LON and BACnet sections are always written, with empty variable arrays when
            // nothing was loaded.
            file2cf.LON_SECTION = new File2CFHelper.LowLevel.File2CF.LON_Section();
            file2cf.LON_SECTION.BOOT_ID = this.lon.BootID;
            file2cf.LON_SECTION.DRIVER_TYPE = this.lon.DriverType;
            file2cf.LON_SECTION.FLASH_SIGNATURE = this.lon.FlashSignature;
            file2cf.LON_SECTION.NEURON_TYPE = this.lon.NeuronType;
            file2cf.LON_SECTION.NODE_SD_STRING = this.lon.NodeSDString;
            file2cf.LON_SECTION.SPID = this.lon.SpID;
            file2cf.LON_SECTION.SYSTEM_IMAGE = this.lon.SystemImage;
            file2cf.LON_SECTION.LON_VARIABLES = new File2CFHelper.LowLevel.File2CF.LON_VARIABLE[this.lon.Variables.Count];
            int lonIndex = 0;
            foreach (LonVariable lonVariable in this.lon.Variables.Values)
            {
                File2CFHelper.LowLevel.File2CF.LON_VARIABLE rawLonVariable = new File2CFHelper.LowLevel.File2CF.LON_VARIABLE();
                rawLonVariable.PRIBERO_INDEX = lonVariable.PriberoIndex;
                rawLonVariable.PRIBERO_TYPE = lonVariable.PriberoType;
                rawLonVariable.PRIBERO_RW = (int)lonVariable.PriberoRW;
                rawLonVariable.PRIBERO_CONVERSION_FACTOR = lonVariable.PriberoConversionFactor;
                rawLonVariable.MEASUREMENT_UNIT = (int)lonVariable.MeasurementUnit;
                rawLonVariable.LANGUAGE_DESCRIPTION_KEY = lonVariable.DescriptionKey;
                rawLonVariable.LON_DESCRIPTION = lonVariable.Description;
                rawLonVariable.NV_DIRECTION = lonVariable.NvDirection;
                rawLonVariable.NV_NAME = lonVariable.NvName;
                rawLonVariable.NV_TYPE = lonVariable.NvType;
                rawLonVariable.NV_VIR_DIG_BIT_INDEX = lonVariable.NvVirtualDigitalBitIndex;
                rawLonVariable.NV_VIR_DIG_NAME = lonVariable.NvVirtualDigitalName;
                rawLonVariable.SYMBOLIC_NAME = lonVariable.Name;
                file2cf.LON_SECTION.LON_VARIABLES[lonIndex] = rawLonVariable;
                lonIndex++;
            }
            file2cf.BACNET_SECTION = new File2CFHelper.LowLevel.File2CF.BACNET_Section();
            file2cf.BACNET_SECTION.BACNET_VARIABLES = new File2CFHelper.LowLevel.File2CF.BACNET_VARIABLE[this.bacNet.Variables.Count];
            int bacNetIndex = 0;
            foreach (BacNetVariable bacNetVariable in this.bacNet.Variables.Values)
            {
                File2CFHelper.LowLevel.File2CF.BACNET_VARIABLE rawBacNetVariable = new File2CFHelper.LowLevel.File2CF.BACNET_VARIABLE();
                rawBacNetVariable.REAL_NAME = bacNetVariable.RealName;
                BacNetVariable.BacNetObjectType objectType = bacNetVariable.ObjectType;
                // The object type is written by its enum name, which ExtractRawData parses back
                // ignoring case.
                rawBacNetVariable.OBJECT_TYPE = objectType.ToString();
                rawBacNetVariable.OBJECT_INSTANCE = bacNetVariable.ObjectInstance;
                rawBacNetVariable.OBJECT_NAME = bacNetVariable.ObjectName;
                rawBacNetVariable.OBJECT_DESCRIPTION = bacNetVariable.ObjectDescription;
                rawBacNetVariable.UNITS = bacNetVariable.Units;
                rawBacNetVariable.COMMUNICATION_DIRECTION = bacNetVariable.CommunicationDirection;
                rawBacNetVariable.COV_INCREMENT = bacNetVariable.COVIncrement;
                file2cf.BACNET_SECTION.BACNET_VARIABLES[bacNetIndex] = rawBacNetVariable;
                bacNetIndex++;
            }
            file2cf.E2PROM_KEY_SECTION = new File2CFHelper.LowLevel.File2CF.E2PROM_Key_Variables();
            file2cf.E2PROM_KEY_SECTION.CONFIGURATIONS = new File2CFHelper.LowLevel.File2CF.CONFIGURATION[this.e2PROM_configurations.Count];
            this.FillVariables(file2cf, this.e2PROM_configurations, file2cf.E2PROM_KEY_SECTION.CONFIGURATIONS);
            file2cf.E2PROM_INFORMATION = new File2CFHelper.LowLevel.File2CF.E2PROM_Information();
            file2cf.E2PROM_INFORMATION.CHECKSUMS = new File2CFHelper.LowLevel.File2CF.CHECKSUM[this.e2PROM_informations.Checksums.Count];
            int e2promChecksumIndex = 0;
            foreach (File2CFHelper.HighLevel.CF.Checksum checksum in this.e2PROM_informations.Checksums.Values)
            {
                File2CFHelper.LowLevel.File2CF.CHECKSUM rawChecksum = new File2CFHelper.LowLevel.File2CF.CHECKSUM();
                rawChecksum.ID = checksum.Id;
                rawChecksum.START_PARAMETERS_ADDRESS = checksum.ParametersAddress;
                rawChecksum.PARAMETERS_LENGTH = checksum.ParametersLength;
                rawChecksum.CHECKSUM_ADDRESS = checksum.ChecksumAddress;
                // The checksum length is narrowed to a byte.
                rawChecksum.CHECKSUM_LENGTH = (byte)checksum.ChecksumLength;
                file2cf.E2PROM_INFORMATION.CHECKSUMS[e2promChecksumIndex] = rawChecksum;
                e2promChecksumIndex++;
            }
            file2cf.FILE_TXT_SECTION = new File2CFHelper.LowLevel.File2CF.File_Txt_Variables();
            file2cf.FILE_TXT_SECTION.CONFIGURATIONS = new File2CFHelper.LowLevel.File2CF.CONFIGURATION[this.file_txt_configurations.Count];
            this.FillVariables(file2cf, this.file_txt_configurations, file2cf.FILE_TXT_SECTION.CONFIGURATIONS);
            file2cf.FILE_TXT_INFORMATION = new File2CFHelper.LowLevel.File2CF.File_Txt_Information();
            file2cf.FILE_TXT_INFORMATION.CHECKSUMS = new File2CFHelper.LowLevel.File2CF.CHECKSUM[this.file_txt_informations.Checksums.Count];
            int fileTxtChecksumIndex = 0;
            foreach (File2CFHelper.HighLevel.CF.Checksum checksum in this.file_txt_informations.Checksums.Values)
            {
                File2CFHelper.LowLevel.File2CF.CHECKSUM rawChecksum = new File2CFHelper.LowLevel.File2CF.CHECKSUM();
                rawChecksum.ID = checksum.Id;
                rawChecksum.START_PARAMETERS_ADDRESS = checksum.ParametersAddress;
                rawChecksum.PARAMETERS_LENGTH = checksum.ParametersLength;
                rawChecksum.CHECKSUM_ADDRESS = checksum.ChecksumAddress;
                rawChecksum.CHECKSUM_LENGTH = (byte)checksum.ChecksumLength;
                file2cf.FILE_TXT_INFORMATION.CHECKSUMS[fileTxtChecksumIndex] = rawChecksum;
                fileTxtChecksumIndex++;
            }
            file2cf.VARIABLE_RULES = new File2CFHelper.LowLevel.File2CF.Rules_Variable();
            file2cf.VARIABLE_RULES.RULES = new File2CFHelper.LowLevel.File2CF.RULE[this.rules.Count];
            int ruleIndex = 0;
            int ruleParamIndex = 0;
            foreach (Rule rule in this.rules.Values)
            {
                File2CFHelper.LowLevel.File2CF.RULE rawRule = new File2CFHelper.LowLevel.File2CF.RULE();
                rawRule.NAME = rule.Name;
                rawRule.CODE = rule.Source;
                // ToString gives the full name, such as System.Int32, and removing "System."
                // leaves Int32, which ExtractRawData turns back into a type. Every occurrence of
                // "System." is removed, not only the leading one.
                rawRule.RETURN_TYPE = rule.ReturnType.ToString().Replace("System.", "");
                rawRule.RULE_PARAMS = new File2CFHelper.LowLevel.File2CF.RULE_PARAM[rule.Pars.Count];
                // The parameter position restarts for each rule, because every rule has its own
                // RULE_PARAMS array.
                ruleParamIndex = 0;
                foreach (RulePar rulePar in rule.Pars.Values)
                {
                    File2CFHelper.LowLevel.File2CF.RULE_PARAM rawRuleParam = new File2CFHelper.LowLevel.File2CF.RULE_PARAM();
                    rawRuleParam.ID = rulePar.ID;
                    rawRuleParam.TYPE = rulePar.ParType.ToString().Replace("System.", "");
                    rawRule.RULE_PARAMS[ruleParamIndex] = rawRuleParam;
                    ruleParamIndex++;
                }
                file2cf.VARIABLE_RULES.RULES[ruleIndex] = rawRule;
                ruleIndex++;
            }
            return true;
        }

        /// <summary>
        /// Fills a preallocated array that has one slot per configuration with configurations,
        /// categories and variables in enumeration order. Every Variable is written flat, without
        /// nested VARIABLES, and its Father is not written.
        /// </summary>
        private void FillVariables(File2CFHelper.LowLevel.File2CF.File2CF file2cf, Dictionary<string, Configuration> configurations, File2CFHelper.LowLevel.File2CF.CONFIGURATION[] rawConfigurations)
        {
            int configIndex = 0;
            foreach (Configuration configuration in configurations.Values)
            {
                rawConfigurations[configIndex] = new File2CFHelper.LowLevel.File2CF.CONFIGURATION();
                rawConfigurations[configIndex].NAME = configuration.Name;
                rawConfigurations[configIndex].SIZE = configuration.Size;
                rawConfigurations[configIndex].CATEGORIES = new File2CFHelper.LowLevel.File2CF.CATEGORY[configuration.Categories.Count];
                int categoryIndex = 0;
                foreach (Category cat in configuration.Categories.Values)
                {
                    rawConfigurations[configIndex].CATEGORIES[categoryIndex] = new File2CFHelper.LowLevel.File2CF.CATEGORY();
                    rawConfigurations[configIndex].CATEGORIES[categoryIndex].NAME = cat.Name;
                    rawConfigurations[configIndex].CATEGORIES[categoryIndex].LANGUAGE_KEY = cat.TrasnlationKey;
                    rawConfigurations[configIndex].CATEGORIES[categoryIndex].VARIABLES = new File2CFHelper.LowLevel.File2CF.VARIABLE[cat.Variables.Count];
                    int variableIndex = 0;
                    foreach (Variable variable in cat.Variables.Values)
                    {
                        rawConfigurations[configIndex].CATEGORIES[categoryIndex].VARIABLES[variableIndex] = new File2CFHelper.LowLevel.File2CF.VARIABLE();
                        File2CFHelper.LowLevel.File2CF.VARIABLE rawVariable = rawConfigurations[configIndex].CATEGORIES[categoryIndex].VARIABLES[variableIndex];
                        rawVariable.VAR_MNEMONIC_NAME = variable.Name;
                        rawVariable.ACCESS_LEVEL = (byte)variable.AccessLevel;
                        rawVariable.VAR_ADDRESS = variable.Address;
                        rawVariable.VAR_ALARM = (byte)(variable.Alarm ? 1 : 0);
                        rawVariable.VAR_ALARM_RESET = (byte)(variable.AlarmResetable ? 1 : 0);
                        rawVariable.VAR_BIT_POSITION = (byte)variable.BitPosition;
                        rawVariable.VAR_CHANNEL = (byte)variable.Channel;
                        rawVariable.VAR_DEFAULT_VALUE = variable.Default;
                        rawVariable.VARIABLE_DESCRIPTION = variable.Description;
                        rawVariable.LANGUAGE_DESCRIPTION_KEY = variable.DescriptionKey;
                        rawVariable.VAR_DIMENSION = (byte)variable.Dimension;
                        rawVariable.VAR_FIELD_FORMAT = (byte)variable.FieldFormat;
                        rawVariable.VAR_FORCE = (byte)(variable.Force ? 1 : 0);
                        // IO and RW go through explicit mappings. For IO, NonAccessible is 0,
                        // Input is 1 and any other value is 2. For RW, NonAccessible is 0,
                        // ReadWrite is 1, WriteOnly is 2 and any other value is 3.
                        rawVariable.VAR_INPUT_OUTPUT = (byte)((variable.IO == VarIO.NonAccessible) ? 0 : ((variable.IO == VarIO.Input) ? 1 : 2));
                        rawVariable.VAR_LENGTH = (byte)variable.Length;
                        // The bounds are compared as doubles and copied only when one of them is
                        // non-zero.
                        if (variable.Max != 0.0 || variable.Min != 0.0)
                        {
                            rawVariable.VAR_MAX = variable.Max;
                            rawVariable.VAR_MIN = variable.Min;
                        }
                        rawVariable.VAR_MAX_RIF_NAME = variable.MaxRif;
                        rawVariable.VAR_MIN_RIF_NAME = variable.MinRif;
                        rawVariable.VAR_ORDER = (byte)variable.Order;
                        rawVariable.VAR_READ_SEQUENCE = (byte)variable.ReadSeq;
                        rawVariable.VAR_RW = (byte)((variable.RW == VarRW.NonAccessible) ? 0 : ((variable.RW == VarRW.ReadWrite) ? 1 : ((variable.RW == VarRW.WriteOnly) ? 2 : 3)));
                        rawVariable.VAR_ITEMS = variable.Items;
                        rawVariable.VAR_ITEMS_BASES = variable.ItemsBases;
                        rawVariable.SIGNED_UNSIGNED = (byte)(variable.Signed ? 1 : 0);
                        rawVariable.VAR_TYPE = (byte)variable.Type;
                        rawVariable.VAR_VIS_FORMAT = variable.ViewFormat;
                        rawVariable.VAR_VIRTUALIZATION = (byte)(variable.Virtualizable ? 1 : 0);
                        rawVariable.VAR_VOLATILE = (byte)(variable.Volatile ? 1 : 0);
                        rawVariable.VAR_WRITE_SEQUENCE = (byte)variable.WriteSeq;
                        rawVariable.VAR_FUNCTION_TYPE = (byte)variable.FunctionType;
                        rawVariable.VAR_VISIBILITY_ADDRESS = variable.VisibilityAddress;
                        rawVariable.VAR_VISIBILITY_LENGTH = (byte)variable.VisibilityLength;
                        rawVariable.VAR_VISIBILITY_BITPOSITION = (byte)variable.VisibilityBitPosition;
                        // The default visibility, uploadability and first-startup bytes come from
                        // the Default properties. The current Visibility that CreateNewVar
                        // computes for a child is not written.
                        rawVariable.VAR_DEFAULT_VISIBILITY = (byte)variable.VisibilityDefault;
                        rawVariable.VAR_UPLOADABILITY_ADDRESS = variable.UploadabilityAddress;
                        rawVariable.VAR_UPLOADABILITY_LENGTH = (byte)variable.UploadabilityLength;
                        rawVariable.VAR_UPLOADABILITY_BITPOSITION = (byte)variable.UploadabilityBitPosition;
                        rawVariable.VAR_DEFAULT_UPLOADABILITY = (byte)variable.UploadabilityDefault;
                        rawVariable.VAR_BOOT_VISIBILITY_ADDRESS = variable.FirstStartupAddress;
                        rawVariable.VAR_BOOT_VISIBILITY_LENGTH = (byte)variable.FirstStartupLength;
                        rawVariable.VAR_BOOT_VISIBILITY_BITPOSITION = (byte)variable.FirstStartupBitPosition;
                        rawVariable.VAR_DEFAULT_BOOT_VISIBILITY = (byte)variable.FirstStartupDefault;
                        rawVariable.VAR_EZ_INDEX = variable.EasyIndex;
                        // Evaluation blocks are written only when present, with their parameters
                        // in enumeration order.
                        if (variable.EvaluateReadCode != null)
                        {
                            File2CFHelper.LowLevel.File2CF.Evaluate_Read_Code readCode = new File2CFHelper.LowLevel.File2CF.Evaluate_Read_Code();
                            readCode.NAME = variable.EvaluateReadCode.Name;
                            readCode.PARAMS = new File2CFHelper.LowLevel.File2CF.PARAM[variable.EvaluateReadCode.Parameters.Count];
                            int readParamIndex = 0;
                            foreach (Parameter parameter in variable.EvaluateReadCode.Parameters.Values)
                            {
                                readCode.PARAMS[readParamIndex] = new File2CFHelper.LowLevel.File2CF.PARAM();
                                readCode.PARAMS[readParamIndex].NAME = parameter.Name;
                                readCode.PARAMS[readParamIndex].VALUE = parameter.Value;
                                readParamIndex++;
                            }
                            rawVariable.EVALUATE_READ_CODE = readCode;
                        }
                        if (variable.EvaluateWriteCode != null)
                        {
                            File2CFHelper.LowLevel.File2CF.Evaluate_Write_Code writeCode = new File2CFHelper.LowLevel.File2CF.Evaluate_Write_Code();
                            writeCode.NAME = variable.EvaluateWriteCode.Name;
                            writeCode.PARAMS = new File2CFHelper.LowLevel.File2CF.PARAM[variable.EvaluateWriteCode.Parameters.Count];
                            int writeParamIndex = 0;
                            foreach (Parameter parameter in variable.EvaluateWriteCode.Parameters.Values)
                            {
                                writeCode.PARAMS[writeParamIndex] = new File2CFHelper.LowLevel.File2CF.PARAM();
                                writeCode.PARAMS[writeParamIndex].NAME = parameter.Name;
                                writeCode.PARAMS[writeParamIndex].VALUE = parameter.Value;
                                writeParamIndex++;
                            }
                            rawVariable.EVALUATE_WRITE_CODE = writeCode;
                        }
                        if (variable.EvaluateRawWriteCode != null)
                        {
                            File2CFHelper.LowLevel.File2CF.Evaluate_Raw_Write_Code rawWriteCode = new File2CFHelper.LowLevel.File2CF.Evaluate_Raw_Write_Code();
                            rawWriteCode.NAME = variable.EvaluateRawWriteCode.Name;
                            rawWriteCode.PARAMS = new File2CFHelper.LowLevel.File2CF.PARAM[variable.EvaluateRawWriteCode.Parameters.Count];
                            int rawWriteParamIndex = 0;
                            foreach (Parameter parameter in variable.EvaluateRawWriteCode.Parameters.Values)
                            {
                                rawWriteCode.PARAMS[rawWriteParamIndex] = new File2CFHelper.LowLevel.File2CF.PARAM();
                                rawWriteCode.PARAMS[rawWriteParamIndex].NAME = parameter.Name;
                                rawWriteCode.PARAMS[rawWriteParamIndex].VALUE = parameter.Value;
                                rawWriteParamIndex++;
                            }
                            rawVariable.EVALUATE_RAW_WRITE_CODE = rawWriteCode;
                        }
                        variableIndex++;
                    }
                    categoryIndex++;
                }
                configIndex++;
            }
        }
    }
}
