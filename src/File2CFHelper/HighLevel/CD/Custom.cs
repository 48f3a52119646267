namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// La classe Custom rappresenta un blocco di comandi custom non implementati in nessuna altra sezione.
    /// Ogni applicazione può avere implementata una sola voce custom.
    /// Nei file di configurazione 2SR CUSTOM non compare come un tag, ma CUSTOM_VALUE si
    /// </summary>
    public class Custom
    {
        /// <summary>
        /// Applicazione a cui si riferisce la voce custom.
        /// </summary>
        private string app = string.Empty;

        /// <summary>
        /// Nome della variabile custom.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Valore della variabile custom.
        /// </summary>
        private string value = string.Empty;

        /// <summary>
        /// Costruisce una nuova istanza di Custom.
        /// </summary>
        public Custom()
        {
        }
        
        /// <summary>
        /// Ottiene o imposta il nome dell'applicazione.
        /// </summary>
        public string App
        {
            get { return this.app; }
            set { this.app = value; }
        }
        
        /// <summary>
        /// Ottiene o imposta il nome della variabile.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore della variabile.
        /// </summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
