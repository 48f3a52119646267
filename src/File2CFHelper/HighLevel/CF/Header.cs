/*
 * Records the schema version, generator name and generation time.
 */
using System;

namespace File2CFHelper.HighLevel.CF
{
    public class Header
    {
        /// <summary>
        /// Fixed at "1.1"; there is no setter.
        /// </summary>
        private string schemaVer = "1.1";

        private string generator = "Processor2CF";

        /// <summary>
        /// Captured as local time when the Header is constructed; later reads return that same
        /// instant unless the setter changes it.
        /// </summary>
        private DateTime generatorDate = DateTime.Now;

        public Header()
        {

        }

        public string SchemaVer
        {
            get { return schemaVer; }
        }

        public string Generator
        {
            get { return generator; }
            set { generator = value; }
        }

        public DateTime GeneratorDate
        {
            get { return generatorDate; }
            set { generatorDate = value; }
        }
    }
}
