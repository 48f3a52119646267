/*
 * Describes one section as an int ID with a parameter start address and length; all three start at
 * 0 and have no range checks.
 */
namespace File2CFHelper.HighLevel.CF
{
    public class Section
    {
        private int id;
        private int parameterStartAddress;
        private int parameterLength;

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public int ParameterStartAddress
        {
            get { return parameterStartAddress; }
            set { parameterStartAddress = value; }
        }

        public int ParameterLength
        {
            get { return parameterLength; }
            set { parameterLength = value; }
        }
    }
}
