namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// La singola variabile di un gruppo d'accesso.
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// Nome della variabile.
        /// </summary>
        private string varName = string.Empty;

        /// <summary>
        /// Nota della variabile.
        /// </summary>
        private string note = string.Empty;

        /// <summary>
        /// Livello di accesso.
        /// </summary>
        private int accessLevel;

        /// <summary>
        /// Costruisce una nuova istanza di Variable.
        /// </summary>
        /// <param name="name">Il nome della variabile.</param>
        public Variable(string name)
        {
            this.varName = name;
        }

        /// <summary>
        /// Ottiene o imposta il nome della variabile.
        /// </summary>
        public string VarName
        {
            get { return this.varName; }
            set { this.varName = value; }
        }

        /// <summary>
        /// Ottiene o imposta il livello di accesso della variabile.
        /// </summary>
        public int AccessLevel
        {
            get { return this.accessLevel; }
            set { this.accessLevel = value; }
        }

        /// <summary>
        /// Ottiene o imposta la nota della variabile.
        /// </summary>
        public string Note
        {
            get { return this.note; }
            set { this.note = value; }
        }
    }
}
