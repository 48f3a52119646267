/*
 * Pairs a name, initially empty, with a string-keyed dictionary of Parameter objects created
 * empty; both can be replaced wholesale through their setters.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CF
{
    public class Evaluation
    {
        private Dictionary<string, Parameter> parameters;
        private string name = "";

        public Evaluation()
        {
            parameters = new Dictionary<string, Parameter>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Dictionary<string, Parameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

    }
}
