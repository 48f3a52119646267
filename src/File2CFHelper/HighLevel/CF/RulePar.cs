/*
 * Describes one rule parameter as a string ID, empty by default, and a Type that stays null until
 * set.
 */
using System;

namespace File2CFHelper.HighLevel.CF
{
    public class RulePar
    {
        private Type parType;

        private string id = "";

        public RulePar()
        {

        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public Type ParType
        {
            get { return parType; }
            set { parType = value; }
        }
    }
}
