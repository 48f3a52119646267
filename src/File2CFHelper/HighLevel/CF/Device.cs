/*
 * Plain property bag for device and version fields; the backing-field strings start as empty
 * strings while the auto-properties at the end start null.
 */
namespace File2CFHelper.HighLevel.CF
{
    /// <summary>
    /// Marked with System.ComponentModel's Browsable(true), the attribute that designer property
    /// browsers read.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    public class Device
    {
        private string hwType = "";
        /// <summary>
        /// Defaults to true, so a Device that is never configured reports big-endian byte order.
        /// </summary>
        private bool bigEndian = true;
        private string bootVer = "";
        private string biosVer= "";
        private string fwVer = "";
        private string dbVer = "";

        public string HWType
        {
            get { return hwType; }
            set { hwType = value; }
        }

        public bool BigEndian
        {
            get { return bigEndian; }
            set { bigEndian = value; }
        }

        public string BootVer
        {
            get { return bootVer; }
            set { bootVer = value; }
        }

        public string BiosVer
        {
            get { return biosVer; }
            set { biosVer = value; }
        }

        public string FWVer
        {
            get { return fwVer; }
            set { fwVer = value; }
        }

        public string DBVer
        {
            get { return dbVer; }
            set { dbVer = value; }
        }

        /// <summary>
        /// These auto-properties have no initializer, so unlike the fields above they read null
        /// until assigned.
        /// </summary>
        public string ProjectName
        {
            get;
            set;
        }

        public string ProjectVersion
        {
            get;
            set;
        }

        public string ProjectGuid
        {
            get;
            set;
        }

        public string ToolVersion
        {
            get;
            set;
        }

    }
}
