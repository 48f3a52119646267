namespace File2CFHelper.HighLevel.CD
{
    using System.Collections.Generic;

    /// <summary>
    /// Questa classe mantiene lo stato di tutte le variabili d'impianto.
    /// </summary>
    public class Setup
    {
        /// <summary>
        /// Columes utilizzati per gestire le variabili d'impianto.
        /// </summary>
        private Dictionary<string, SetupVariable> variables;

        /// <summary>
        /// Name identifier.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Constructor of class Setup.
        /// </summary>
        /// <param name="name">Class name.</param>
        public Setup(string name)
        {
            this.name = name;
            this.variables = new Dictionary<string, SetupVariable>();
        }

        /// <summary>
        /// Gets o sets the identifier of the section.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets o sets the tree of variables of the section.
        /// </summary>
        public Dictionary<string, SetupVariable> Variables
        {
            get { return this.variables; }
            set { this.variables = value; }
        }
    }
}
