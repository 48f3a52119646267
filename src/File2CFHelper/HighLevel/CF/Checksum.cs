/*
 * Describes one checksum as an Id plus address and length pairs for the parameters and for the
 * checksum, all plain settable values with no validation.
 */
namespace File2CFHelper.HighLevel.CF
{
    public class Checksum
    {
        private string id;
        /// <summary>
        /// The four ints start at 0, and nothing here checks that lengths are positive or that the
        /// ranges don't overlap.
        /// </summary>
        private int parametersAddress;
        private int parametersLength;
        private int checksumAddress;
        private int checksumLength;
    
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public int ParametersAddress
        {
            get { return parametersAddress; }
            set { parametersAddress = value; }
        }

        public int ParametersLength
        {
            get { return parametersLength; }
            set { parametersLength = value; }
        }

        public int ChecksumAddress
        {
            get { return checksumAddress; }
            set { checksumAddress = value; }
        }

        public int ChecksumLength
        {
            get { return checksumLength; }
            set { checksumLength = value; }
        }
    }
}
