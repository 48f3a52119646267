namespace File2CFHelper.HighLevel.CF
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// La classe che contiene le informazioni relative alle porte seriali del supervisore.
    /// </summary>
    [Browsable(true)]
    public class SupervisorPort
    {
        /// <summary>
        /// L'identificativo della porta.
        /// </summary>
        private int id;

        /// <summary>
        /// L'albero delle variabili.
        /// </summary>
        private Dictionary<string, SVVariable> variables;

        /// <summary>
        /// Costruisce una nuova istanza di SupervisorPort.
        /// </summary>
        /// <param name="id">Il Codice identificativo della porta.</param>
        public SupervisorPort(int id)
        {
            this.id = id;
            this.variables = new Dictionary<string, SVVariable>();
        }

        /// <summary>
        /// Ottiene o imposta l'identificativo della porta.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'albero delle variabili.
        /// </summary>
        public Dictionary<string, SVVariable> Variables
        {
            get { return this.variables; }
            set { this.variables = value; }
        }

        /// <summary>
        /// Ottiene o imposta il checksum
        /// </summary>
        public string Crc { get; set; }
    }
}
