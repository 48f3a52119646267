/*
 * Describes one variable with a name from the constructor plus index, access mode, type,
 * conversion factor, unit, and descriptive and network-variable fields, all plain settable values
 * with no cross-checks.
 */
namespace File2CFHelper.HighLevel.CF
{
    public class LonVariable
    {

        private int priberoIndex;
        /// <summary>
        /// The explicit values 1, 3 and 11 leave gaps, so casting an arbitrary int such as 0 or 2
        /// yields a value that matches no named member.
        /// </summary>
        public enum LonPriberoRWOptions {ReadOnly = 1, ReadWrite = 3, ReadWriteManifacturer = 11 }
        /// <summary>
        /// Initialized explicitly because the enum has no 0 member; without this the default would
        /// be an unnamed 0 value.
        /// </summary>
        private LonPriberoRWOptions priberoRW = LonPriberoRWOptions.ReadOnly;       

        private string priberoType;

        /// <summary>
        /// Kept as an int with no scaling applied here; it reads 0 until set.
        /// </summary>
        private int priberoConversionFactor;

        /// <summary>
        /// Members number from 0 in declaration order, with None as 0, so inserting or reordering a
        /// member changes the number of every later one wherever these are stored as integers.
        /// </summary>
        public enum MeasurementUnitOptions {
            None,
            A,
            mA,
            rad,
            rad_s,
            kBTU,
            xMBTU,
            kW_h,
            W_h,
            l_s,
            ml_s,
            m,
            km,
            mm,
            um,
            perc,
            G,
            Kg,
            ton,
            mg,
            W,
            kW,
            ppm,
            kPa,
            ohm,
            kohm,
            dB,
            m_s,
            oC,
            oF,
            oC_min,
            l,
            kl,
            ml,
            V,
            DbuV,
            kV,
            mV,
            gsm,
            Hz,
            lux,
            bit,
            kg_m3,
            rpm,
            s,
            Pa,
            g_Kg,
            m3_h,
            kJ_kg,
            Vac,
            Aac,
            pH,
            MBTU,
            NTU,
            uV,
            kHz,
            MHz,
            Deg,
            m2,
            min,
            h
        };

        /// <summary>
        /// Not initialized, so it reads None, the 0 member, until set.
        /// </summary>
        private MeasurementUnitOptions measurementUnit;

        /// <summary>
        /// DescriptionKey and Description are independent; setting one does not fill in the other.
        /// </summary>
        private string descriptionKey;

        private string description;

        /// <summary>
        /// Direction and name are free text; NvType is an int that reads 0 until set.
        /// </summary>
        private string nvDirection;

        private string nvName;

        private int nvType;

        /// <summary>
        /// The bit index and its name are stored separately, with no check that they agree or that
        /// the index is in range.
        /// </summary>
        private int nvVirtualDigitalBitIndex;

        private string nvVirtualDigitalName;

        private string name;

        public LonVariable( string name)
        {
            this.name = name;
        }

        public int PriberoIndex
        {
            get { return priberoIndex; }
            set { priberoIndex = value; }
        }

        public string PriberoType
        {
            get { return priberoType; }
            set{ priberoType = value; }
        }

        public LonPriberoRWOptions PriberoRW
        {
            get { return priberoRW; }
            set { priberoRW = value; }
        }

        public int PriberoConversionFactor
        {
            get { return priberoConversionFactor; }
            set { priberoConversionFactor = value; }
        }

        public MeasurementUnitOptions MeasurementUnit
        {
            get { return measurementUnit; }
            set { measurementUnit = value; }
        }

        public string DescriptionKey
        {
            get { return descriptionKey; }
            set { descriptionKey = value; }
        }   

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string NvDirection
        {
            get { return nvDirection; }
            set { nvDirection = value; }
        }

        public string NvName
        {
            get { return nvName; }
            set { nvName = value; }
        }

        public int NvType
        {
            get { return nvType; }
            set { nvType = value; }
        }

        public int NvVirtualDigitalBitIndex
        {
            get { return nvVirtualDigitalBitIndex; }
            set { nvVirtualDigitalBitIndex = value; }
        }

        public string NvVirtualDigitalName
        {
            get { return nvVirtualDigitalName; }
            set { nvVirtualDigitalName = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }
}
