/*
 * Holds Language objects keyed by ISO name, plus the default ISO name, which is "EN" unless set.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CT
{
    public class LanguagesDefinition
    {
        /// <summary>
        /// File2CT lookups fall back to this name when the requested language is absent; if it
        /// matches no key in languages either, they return "".
        /// </summary>
        private string defaultISO = "EN";
        private Dictionary<string, Language> languages = new Dictionary<string, Language>();

        public LanguagesDefinition()
        {
            languages = new Dictionary<string, Language>();
        }

        public Dictionary<string, Language> Languages
        {
            get { return languages; }
            set { languages = value; }
        }

        public string DefaultISO
        {
            get { return defaultISO; }
            set { defaultISO = value; }
        }

    }
}
