/*
 * Describes a target device as XML-serialised data: identity and signatures, runtime data types,
 * parameters, memory segments and serial ports, and compiler options. Load deserialises a document
 * and then fills in built-in defaults through TargetRuntime's AddOrSet methods. These methods only
 * touch entries or values the document left unset, so values the file set are kept. The Specified
 * flags carry that state from deserialisation to the defaults pass. Default loads an embedded
 * definition and caches it.
 */
using ObvaVex.Communication;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Attribs = System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Root of the XML document under the element name Target; FilePath and FileName are excluded
    /// from serialisation.
    /// </summary>
    [XmlRoot("Target")]
    public class TargetInfo
    {
        /// <summary>
        /// Cache for Default. It stays null if the embedded resource is missing, so each later
        /// access retries the lookup.
        /// </summary>
        private static TargetInfo @default;

        public static TargetInfo Default
        {
            get
            {
                if (@default == null)
                {
                    var document = AssemblyUtils.GetEmbeddedXml(Assembly.GetExecutingAssembly(), "TargetDefault.tdef");

                    if (document != null)
                    {
                        @default = Load(document);
                    }
                }

                return @default;
            }
        }

        /// <summary>
        /// Set only by Load(string); Load(XDocument) leaves it null, and FileName then passes null
        /// to Path.GetFileNameWithoutExtension, which returns null.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        [XmlIgnore]
        public string FileName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(FilePath);
            }
        }

        /// <summary>
        /// Only Runtime is replaced by Load when missing; Identity and Compiler stay null when the
        /// document lacks them.
        /// </summary>
        public TargetIdentity Identity { get; set; }

        public TargetRuntime Runtime { get; set; }

        public TargetCompiler Compiler { get; set; }

        /// <summary>
        /// Load(XDocument) runs first, so FilePath is set on the already completed object.
        /// </summary>
        public static TargetInfo Load(string filePath)
        {
            var doc = XDocument.Load(filePath);

            var res = Load(doc);
            res.FilePath = filePath;

            return res;
        }

        public static TargetInfo Load(XDocument document)
        {
            // A missing Runtime element becomes a fresh TargetRuntime, so the defaults below have
            // lists to fill.
            TargetInfo resDoc = document.Root.FromXml<TargetInfo>();

            if (resDoc.Runtime == null)
            {
                resDoc.Runtime = new TargetRuntime();
            }

            // Each call keeps an alignment the document already specified. A file giving INT an
            // alignment of 8 keeps 8, an INT entry without one gets 16, and a kind absent from the
            // file is created with the default.
            resDoc.Runtime.AddOrSetDataType(DataKind.BOOL, 1);
            resDoc.Runtime.AddOrSetDataType(DataKind.BYTE, 8);
            resDoc.Runtime.AddOrSetDataType(DataKind.WORD, 16);
            resDoc.Runtime.AddOrSetDataType(DataKind.DWORD, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LWORD, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.SINT, 8);
            resDoc.Runtime.AddOrSetDataType(DataKind.INT, 16);
            resDoc.Runtime.AddOrSetDataType(DataKind.DINT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LINT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.USINT, 8);
            resDoc.Runtime.AddOrSetDataType(DataKind.UINT, 16);
            resDoc.Runtime.AddOrSetDataType(DataKind.UDINT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.ULINT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.REAL, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LREAL, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.TIME, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LTIME, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.DATE, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LDATE, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.DT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LDT, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.TOD, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.LTOD, 32);
            resDoc.Runtime.AddOrSetDataType(DataKind.CHAR, 8);
            resDoc.Runtime.AddOrSetDataType(DataKind.WCHAR, 16);
            // String kinds use the other overload: header kind, maximum capacity and default
            // capacity, each filled separately if unset; they get no alignment here.
            resDoc.Runtime.AddOrSetDataType(DataKind.STRING, HeaderKind.Short, 255, 80);
            resDoc.Runtime.AddOrSetDataType(DataKind.WSTRING, HeaderKind.Long, 512, 80);

            // Calls with a single number set only MaxNumber. Calls with time text also set the
            // time limits, and a null number leaves MaxNumber untouched.
            resDoc.Runtime.AddOrSetParameter("CALLBACK", 10);
            resDoc.Runtime.AddOrSetParameter("DELAY", null, "5ms", "1h", "1ms");
            resDoc.Runtime.AddOrSetParameter("EVENT", 10);
            resDoc.Runtime.AddOrSetParameter("FREEWHEELING", 10, "10ms", "30s", "1ms");
            resDoc.Runtime.AddOrSetParameter("INTERVAL", 10, "10ms", "2s", "1ms");
            // Two integers select the min/max value overload, so PRIORITY gets 0 to 10 and
            // SENSITIVITY gets 1 to 10.
            resDoc.Runtime.AddOrSetParameter("PRIORITY", 0, 10);
            resDoc.Runtime.AddOrSetParameter("SENSITIVITY", 1, 10);
            resDoc.Runtime.AddOrSetParameter("SINGLE", 10);
            resDoc.Runtime.AddOrSetParameter("SYSTEM", 10);
            // default(int?) is null, so WATCHDOG gets only time limits, like DELAY.
            resDoc.Runtime.AddOrSetParameter("WATCHDOG", default(int?), "1ms", "1s", "1ms");

            // Segments are added only when missing. An existing segment keeps its settings even
            // where Return passes alignment 16 or the address segments pass false.
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Input);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Output);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Memory);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.EEPROM);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Constants);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.NVRAM);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Stack);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Temporal);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.Return, true, 16);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.ProgIn);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.ProgOut);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.InAddress, false);
            resDoc.Runtime.AddOrSetSegment(MemorySegment.OutAddress, false);

            return resDoc;
        }
    }

    public sealed class TargetIdentity
    {
        public const int SimulatorFamilyID = 0;
        public const int SimulatorDeviceID = 1;

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public IDNameCouple Family { get; set; }

        public IDNameCouple Model { get; set; }

        public int HardwareID { get; set; }

        public int MachineID { get; set; }

        /// <summary>
        /// Serialised as a Sizes element holding one Size element per entry.
        /// </summary>
        [Attribs.XmlArray("Sizes")]
        [Attribs.XmlArrayItem(ElementName = "Size")]
        public IDNameCouple[] Sizes { get; set; }

        [Attribs.XmlArray("Signatures")]
        [Attribs.XmlArrayItem(ElementName = "Signature")]
        public Signature[] Signatures { get; set; }
    }

    /// <summary>
    /// Maps to an element whose text is Name and whose Id attribute holds a ushort.
    /// </summary>
    public sealed class IDNameCouple
    {
        [XmlText]
        public string Name { get; set; }

        [XmlAttribute]
        public ushort Id { get; set; }
    }

    /// <summary>
    /// A Signature can nest further Signatures through Compatibility, so the XML may recurse.
    /// </summary>
    public sealed class Signature
    {
        [XmlAttribute]
        public BinaryType Type { get; set; }

        [XmlAttribute]
        public string Sign { get; set; }

        [XmlElement]
        public Compatibility Compatibility { get; set; }
    }

    public sealed class Compatibility
    {
        [XmlAttribute]
        public bool Unknown { get; set; }

        [XmlArray("Signatures")]
        [XmlArrayItem(ElementName = "Signature")]
        public Signature[] Signatures { get; set; }
    }

    /// <summary>
    /// The constructor creates all four lists and sets both minimum versions, so an object built
    /// without those elements still has them.
    /// </summary>
    public sealed class TargetRuntime
    {
        /// <summary>
        /// Instance fields initialised before the constructor body, which copies them into the
        /// public version properties as defaults.
        /// </summary>
        private readonly string MIN_BOOT_VERSION = new VersionInfo(1, 0, 0).ToString();
        private readonly string MIN_OS_VERSION = new VersionInfo(1, 0, 183).ToString();

        [XmlArrayItem("DataType")]
        public List<TargetDataType> DataTypes { get; set; }

        [XmlArrayItem("Parameter")]
        public List<TargetParameter> Parameters { get; set; }

        [XmlArrayItem("Segment")]
        public List<TargetSegment> Segments { get; set; }

        [XmlArrayItem("Serial")]
        public List<TargetSerial> Serials { get; set; }

        public string MinOSVersion { get; set; }

        public string MinBOOTVersion { get; set; }

        public TargetRuntime()
        {
            DataTypes = new List<TargetDataType>();
            Parameters = new List<TargetParameter>();
            Segments = new List<TargetSegment>();
            Serials = new List<TargetSerial>();

            MinBOOTVersion = MIN_BOOT_VERSION;
            MinOSVersion = MIN_OS_VERSION;
        }

        /// <summary>
        /// Finds or creates the entry, writes the alignment only when AlignmentSpecified is false,
        /// and then marks it specified so later calls leave it alone.
        /// </summary>
        public void AddOrSetDataType(DataKind name, uint alignment)
        {
            var res = GetOrCreateDataType(name);

            if (!res.AlignmentSpecified)
            {
                res.Alignment = alignment;
                res.AlignmentSpecified = true;
            }
        }

        public void AddOrSetDataType(DataKind name, HeaderKind header, uint maxCapacity, uint defCapacity)
        {
            var res = GetOrCreateDataType(name);

            if (!res.HeaderSpecified)
            {
                res.Header = header;
                res.HeaderSpecified = true;
            }

            if (!res.MaxCapacitySpecified)
            {
                res.MaxCapacity = maxCapacity;
                res.MaxCapacitySpecified = true;
            }

            if (!res.DefaultCapacitySpecified)
            {
                res.DefaultCapacity = defCapacity;
                res.DefaultCapacitySpecified = true;
            }
        }

        /// <summary>
        /// Each value is written only if its flag is false and the argument is non-null. Assigning
        /// a Text property parses it through the setter, and the flag is then set true.
        /// </summary>
        public void AddOrSetParameter(string name, int? maxNumber, string minTime = null, string maxTime = null, string resolution = null)
        {
            var res = GetOrCreateParameter(name);

            if (!res.MaxNumberSpecified && maxNumber != null)
            {
                res.MaxNumber = maxNumber.Value;
                res.MaxNumberSpecified = true;
            }

            if (!res.MinTimeSpecified && minTime != null)
            {
                res.MinTimeText = minTime;
                res.MinTimeSpecified = true;
            }

            if (!res.MaxTimeSpecified && maxTime != null)
            {
                res.MaxTimeText = maxTime;
                res.MaxTimeSpecified = true;
            }

            if (!res.ResolutionSpecified && resolution != null)
            {
                res.ResolutionText = resolution;
                res.ResolutionSpecified = true;
            }
        }

        /// <summary>
        /// Same fill-if-unset rule as the other overload, without null checks because both bounds
        /// are required.
        /// </summary>
        public void AddOrSetParameter(string name, int minValue, int maxValue)
        {
            var res = GetOrCreateParameter(name);

            if (!res.MinValueSpecified)
            {
                res.MinValue = minValue;
                res.MinValueSpecified = true;
            }

            if (!res.MaxValueSpecified)
            {
                res.MaxValue = maxValue;
                res.MaxValueSpecified = true;
            }
        }

        /// <summary>
        /// Unlike the other AddOrSet methods, this never changes an existing segment. A new segment
        /// takes supported and alignment only when they are given, and otherwise keeps
        /// TargetSegment's own values.
        /// </summary>
        public void AddOrSetSegment(MemorySegment name, bool? supported = null, uint? alignment = null)
        {
            var res = GetSegment(name);

            if (res == null)
            {
                res = new TargetSegment();
                res.Name = name.ToText();

                if (supported != null)
                {
                    res.Supported = supported.Value;
                }

                if (alignment != null)
                {
                    res.Alignment = alignment.Value;
                }

                Segments.Add(res);
            }
        }

        /// <summary>
        /// The Get methods return the first match or null; later entries with the same name are
        /// ignored.
        /// </summary>
        public TargetDataType GetDataType(DataKind name)
        {
            return
                DataTypes
                .Where((item) => item.Name == name)
                .FirstOrDefault();
        }

        public TargetParameter GetParameter(string name)
        {
            return
                Parameters
                .Where((item) => item.Name == name)
                .FirstOrDefault();
        }

        /// <summary>
        /// Matches by the text form of the enum, as AddOrSetSegment stores it.
        /// </summary>
        public TargetSegment GetSegment(MemorySegment name)
        {
            return
                Segments
                .Where((item) => item.Name == name.ToText())
                .FirstOrDefault();
        }

        /// <summary>
        /// New entries are appended to the list, so later lookups and AddOrSet calls find them.
        /// </summary>
        private TargetDataType GetOrCreateDataType(DataKind name)
        {
            var res = GetDataType(name);

            if (res == null)
            {
                res = new TargetDataType();
                res.Name = name;

                DataTypes.Add(res);
            }

            return res;
        }

        private TargetParameter GetOrCreateParameter(string name)
        {
            var res = GetParameter(name);

            if (res == null)
            {
                res = new TargetParameter();
                res.Name = name;

                Parameters.Add(res);
            }

            return res;
        }
    }

    public sealed class TargetCompiler
    {
        /// <summary>
        /// IsNullable false means null list entries are not written as nil elements.
        /// </summary>
        [XmlArrayItem("Option", IsNullable = false)]
        public List<TargetOption> Options { get; set; }

        [XmlArrayItem("Define", IsNullable = false)]
        public List<TargetDefine> Defines { get; set; }

        [XmlArrayItem("SystemFile", IsNullable = false)]
        public List<TargetSystemFile> SystemFiles { get; set; }

        /// <summary>
        /// Lists start empty so GetOption works on an object with no compiler options.
        /// </summary>
        public TargetCompiler()
        {
            Options = new List<TargetOption>();
            Defines = new List<TargetDefine>();
            SystemFiles = new List<TargetSystemFile>();
        }

        public TargetOption GetOption(string name)
        {
            return
                Options
                .Where((item) => item.Name == name)
                .FirstOrDefault();
        }
    }

    /// <summary>
    /// Times are kept as Duration fields and exposed to XML as text; MinTime, MaxTime and
    /// Resolution are read-only views of the parsed values.
    /// </summary>
    public sealed class TargetParameter
    {
        private Duration minTime;
        private Duration maxTime;
        private Duration resolution;

        [XmlAttribute]
        public string Name { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool Supported { get; set; }

        /// <summary>
        /// Load gives 10 to every parameter passed a number through the first AddOrSetParameter
        /// overload; DELAY, WATCHDOG, PRIORITY and SENSITIVITY get none.
        /// </summary>
        public int MaxNumber { get; set; }

        [XmlIgnore]
        public bool MaxNumberSpecified { get; set; }

        [XmlIgnore]
        public Duration MinTime
        {
            get
            {
                return minTime;
            }
        }

        public bool MinTimeSpecified { get; set; }

        [XmlElement("MinTime")]
        [System.ComponentModel.Browsable(false)]
        public string MinTimeText
        {
            get
            {
                return minTime.ToString();
            }

            set
            {
                // The flag becomes the parse result, so unparseable text leaves MinTimeSpecified
                // false, and AddOrSetParameter may then fill in its default.
                MinTimeSpecified = Duration.TryParse(value, out minTime);
            }
        }

        [XmlIgnore]
        public Duration MaxTime
        {
            get
            {
                return maxTime;
            }
        }

        [XmlIgnore]
        public bool MaxTimeSpecified { get; set; }

        [XmlElement("MaxTime")]
        [System.ComponentModel.Browsable(false)]
        public string MaxTimeText
        {
            get
            {
                return maxTime.ToString();
            }

            set
            {
                // Same rule as MinTimeText: a failed parse clears MaxTimeSpecified.
                MaxTimeSpecified = Duration.TryParse(value, out maxTime);
            }
        }

        [XmlIgnore]
        public Duration Resolution
        {
            get
            {
                return resolution;
            }
        }

        [XmlIgnore]
        public bool ResolutionSpecified { get; set; }

        [XmlElement("Resolution")]
        [System.ComponentModel.Browsable(false)]
        public string ResolutionText
        {
            get
            {
                return resolution.ToString();
            }

            set
            {
                ResolutionSpecified = Duration.TryParse(value, out resolution);
            }
        }

        /// <summary>
        /// Filled by Load only for PRIORITY and SENSITIVITY.
        /// </summary>
        public int MinValue { get; set; }

        [XmlIgnore]
        public bool MinValueSpecified { get; set; }

        public int MaxValue { get; set; }

        [XmlIgnore]
        public bool MaxValueSpecified { get; set; }

        /// <summary>
        /// Supported starts true to match its DefaultValue, which XmlSerializer uses to omit the
        /// element when the value is true.
        /// </summary>
        public TargetParameter()
        {
            Supported = true;
        }
    }

    /// <summary>
    /// Each value pairs with a Specified flag that AddOrSetDataType reads, so values the document
    /// set are not overwritten.
    /// </summary>
    public sealed class TargetDataType
    {
        [XmlAttribute]
        public DataKind Name { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool Supported { get; set; }

        public uint Alignment { get; set; }

        [XmlIgnore]
        public bool AlignmentSpecified { get; set; }

        /// <summary>
        /// Set by Load only for STRING (255, default 80) and WSTRING (512, default 80).
        /// </summary>
        public uint MaxCapacity { get; set; }

        [XmlIgnore]
        public bool MaxCapacitySpecified { get; set; }

        public uint DefaultCapacity { get; set; }

        [XmlIgnore]
        public bool DefaultCapacitySpecified { get; set; }

        public HeaderKind Header { get; set; }

        [XmlIgnore]
        public bool HeaderSpecified { get; set; }

        public TargetDataType()
        {
            Supported = true;
        }
    }

    public sealed class TargetSerial
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Channel { get; set; }
    }
}
