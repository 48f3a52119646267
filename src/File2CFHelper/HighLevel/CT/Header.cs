/*
 * Holds the schema version, "2" unless set, and a generator name, "" unless set; File2CT.Load
 * overwrites both when the raw record has a header.
 */
namespace File2CFHelper.HighLevel.CT
{
    public class Header
    {
        public string Generator
        {
            get { return generator; }
            set { generator = value; }
        }

        private string schemaVersion = "2";
        private string generator = "";

        public Header()
        {
            
        }

        public string SchemaVersion
        {
            get { return schemaVersion; }
            set { schemaVersion = value; }
        }
    }
}
