/*
 * Holds one translation key name with two Translation maps keyed by order number; File2CT fills
 * both on load and looks entries up by order.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CT
{
    public class Key
    {
        private string name = "";
        private Dictionary<int, Translation> translations = null;
        /// <summary>
        /// Separate from translations: GetTranslationItem and GetTranslationItemsIndexes read this
        /// map, while GetTranslation reads the other.
        /// </summary>
        private Dictionary<int, Translation> translationItems = null;
        

        public Key(string name)
        {
            this.name = name;
            translations = new Dictionary<int, Translation>();
            translationItems = new Dictionary<int, Translation>();
        }

        public Dictionary<int, Translation> Translations
        {
            get { return translations;}
            set { translations = value; }
        }

        public Dictionary<int, Translation> TranslationItems
        {
            get { return translationItems; }
            set { translationItems = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }
}
