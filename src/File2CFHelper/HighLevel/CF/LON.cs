/*
 * Property bag for LON settings plus LonVariable entries keyed by string; the string fields start
 * non-null, and the two ints BootID and FlashSignature start at 0.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CF
{
    public class LON
    {
        /// <summary>
        /// "3150" and 12 below are only the values used when a caller never sets them; no code here
        /// checks other values.
        /// </summary>
        private string neuronType = "3150";
        private string driverType = "";        
        private int systemImage = 12;
        private int bootID;
        private int flashSignature;
        /// <summary>
        /// SpID and NodeSDString start as empty strings, so readers never see null unless a caller
        /// assigns it.
        /// </summary>
        private string spID = "";
        private string nodeSDString = "" ;
        /// <summary>
        /// Created empty by the constructor; the setter replaces the whole map.
        /// </summary>
        private Dictionary<string, LonVariable> variables;

        public LON()
        {
            variables = new Dictionary<string, LonVariable>();
        }

        public string NeuronType
        {
            get { return neuronType; }
            set { neuronType = value; }
        }

        public string DriverType
        {
            get { return driverType; }
            set { driverType = value; }
        }

        public int SystemImage
        {
            get { return systemImage; }
            set { systemImage = value; }
        }

        public int BootID
        {
            get { return bootID; }
            set { bootID = value; }
        }

        public int FlashSignature
        {
            get { return flashSignature; }
            set { flashSignature = value; }
        }

        public string SpID
        {
            get { return spID; }
            set { spID = value; }
        }

        public string NodeSDString
        {
            get { return nodeSDString; }
            set { nodeSDString = value; }
        }

        public Dictionary<string, LonVariable> Variables
        {
            get { return variables; }
            set { variables = value; }
        }

    }
}
