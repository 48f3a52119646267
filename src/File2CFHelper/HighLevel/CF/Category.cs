/*
 * Groups Variable objects under one category name in a string-keyed dictionary, created empty,
 * plus an optional translation key.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CF
{
    public class Category
    {
        private string name;
        private Dictionary<string, Variable> variables;
        /// <summary>
        /// Read and written through TrasnlationKey; the constructor leaves it null.
        /// </summary>
        private string translationKey;

        public Category( string name)
        {
            this.name = name;
            variables = new Dictionary<string, Variable>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The setter replaces the whole map rather than merging into it.
        /// </summary>
        public Dictionary<string, Variable> Variables
        {
            get { return variables; }
            set { variables = value; }
        }

        public string TrasnlationKey
        {
            get { return translationKey; }
            set { translationKey = value; }
        }

    }
}
