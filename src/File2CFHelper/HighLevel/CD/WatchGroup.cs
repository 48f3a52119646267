namespace File2CFHelper.HighLevel.CD
{
    using System.Collections.Generic;

    /// <summary>
    /// La classe rappresenta il gruppo da visualizzare.
    /// </summary>
    public class WatchGroup
    {
        /// <summary>
        /// Nome del gruppo.
        /// </summary>
        private string name = string.Empty;
        
        /// <summary>
        /// Variabili del gruppo.
        /// </summary>
        private Dictionary<string, WatchVariable> variables;

        /// <summary>
        /// Costruisce una nuova istanza della WatchGroup.
        /// </summary>
        /// <param name="name">Il nome del gruppo da costruire.</param>
        public WatchGroup(string name)
        {
            this.name = name;
            this.variables = new Dictionary<string, WatchVariable>();
        }

        /// <summary>
        /// Ottiene o imposta il nome del gruppo.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta le variabili del gruppo.
        /// </summary>
        public Dictionary<string, WatchVariable> Variables
        {
            get { return this.variables; }
            set { this.variables = value; }
        }
    }
}
