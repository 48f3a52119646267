using System;

namespace File2CFHelper.HighLevel.CT
{
    public class Modification
    {
        private string author = "";
        private DateTime modificationDate = DateTime.Now;
        private string version = "";

        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        public DateTime ModificationDate
        {
            get { return modificationDate; }
            set { modificationDate = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
