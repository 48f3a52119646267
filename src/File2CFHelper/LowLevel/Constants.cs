namespace File2CFHelper.LowLevel
{
    /// <summary>
    /// Classe statica che contiene le costanti per la gestione dei file binari originali (2SR).
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Valore della variabile analogica.
        /// </summary>
        public const byte VAR_TYPE_ANALOGIC = 0;
        
        /// <summary>
        /// Valore della variabile intera.
        /// </summary>
        public const byte VAR_TYPE_INTEGER  = 1;
        
        /// <summary>
        /// Valore della variabile digitale.
        /// </summary>
        public const byte VAR_TYPE_DIGITAL  = 2;
    }
}
