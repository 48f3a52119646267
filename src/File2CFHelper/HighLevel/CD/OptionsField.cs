namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// Rappresenta l'elenco dei campi dell'interfaccia di configurazione.
    /// </summary>
    public enum VisibilityOption
    {
        /// <summary>
        /// Visibile e modificabile
        /// </summary>
        Mask = 0,

        /// <summary>
        /// Visibile in lettura/scrittura
        /// </summary>
        C = 1,

        /// <summary>
        /// Visibile e non modificabile
        /// </summary>
        F = 2,
    }
    
    /// <summary>
    /// Rappresenta l'elenco dei campi dell'interfaccia di configurazione.
    /// </summary>
    public enum UploadabilityOption
    {
        /// <summary>
        /// Non scaricabile
        /// </summary>
        NotUploadable = 0,

        /// <summary>
        /// Scaricabile
        /// </summary>
        Uploadable = 1,
    }

    /// <summary>
    /// Rappresenta l'elenco dei campi dell'interfaccia di configurazione.
    /// </summary>
    public enum FirstStartupOption
    {
        /// <summary>
        /// Non può essere modificato alla partenza
        /// </summary>
        No = 0,

        /// <summary>
        /// Può essere modificato alla partenza
        /// </summary>
        Yes = 1,
    }
}
