namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// La classe Header contiene informazioni generiche per il file di configurazione 2SR.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// Versione del file 2CF.
        /// </summary>
        private int version2CF;
        
        /// <summary>
        /// Nome del file.
        /// </summary>
        private string filename2CF = string.Empty;

        /// <summary>
        /// Inizializza una nuova istanta di Header.
        /// </summary>
        public Header()
        {
        }

        /// <summary>
        /// Ottiene o imposta la versione del file 2CF.
        /// </summary>
        public int Version2CF
        {
            get { return this.version2CF; }
            set { this.version2CF = value; }
        }

        /// <summary>
        /// Ottiene o imposta il nome del file del 2CF.
        /// </summary>
        public string Filename2CF
        {
            get { return this.filename2CF; }
            set { this.filename2CF = value; }
        }
    }
}
