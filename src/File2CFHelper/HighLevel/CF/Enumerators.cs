namespace File2CFHelper.HighLevel.CF
{
    /// <summary>
    /// Visibilità di una variabile all'interno del file 2CF.
    /// </summary>
    public enum VarVisibility
    {
        /// <summary>
        /// L'interfaccia non viene visualizzata e non è scrivibile.
        /// </summary>
        Mask = 0,

        /// <summary>
        /// La variabile è visibile in lettura e scrittura.
        /// </summary>
        VisC = 1,

        /// <summary>
        /// La variabile è visibile solo in lettura.
        /// </summary>
        VisF = 2,

        Hided = Mask,

        Visible = VisC,

        ReadOnly = VisF,
    }

    /// <summary>
    /// Uploadability di una variabile all'interno del file 2CF.
    /// </summary>
    public enum VarUploadability
    {
        /// <summary>
        /// La variabile non viene uploadata.
        /// </summary>
        NotUploadable = 0,

        /// <summary>
        /// La variabile è uploaded.
        /// </summary>
        Uploadable = 1,
    }

    /// <summary>
    /// FirstStartup di una variabile all'interno del file 2CF.
    /// </summary>
    public enum VarFirstStartup
    {
        /// <summary>
        /// La variabile non viene considerata soltanto alla partenza.
        /// </summary>
        No = 0,

        /// <summary>
        /// La variabile è considerata alla partenza.
        /// </summary>
        Yes = 1,
    }

    /// <summary>
    /// Tipo della variabile.
    /// </summary>
    public enum VarType
    {
        /// <summary>
        /// La variabili è di tipo analogica.
        /// </summary>
        Analogic = 0,

        /// <summary>
        /// La variabile è di tipo intero.
        /// </summary>
        Integer = 1,

        /// <summary>
        /// La variabile è di tipo digitale.
        /// </summary>
        Digital = 2,

        /// <summary>
        /// La variabile è di tipo float.
        /// </summary>
        Float = 3,
        
        /// <summary>
        /// La variabile è di tipo structure.
        /// </summary>
        Structure = 4,

        /// <summary>
        /// La variabile è di tipo super par non interpretata.
        /// </summary>
        SuperPar = 253,

        /// <summary>
        /// La variabile è di tipo bit field.
        /// </summary>
        BitField = 254,
    }

    /// <summary>
    /// Lettura o scrittura di una variabile di un file 2CF.
    /// </summary>
    public enum VarRW
    {
        /// <summary>
        /// La variabile è in sola lettura.
        /// </summary>
        ReadOnly = 0,

        /// <summary>
        /// La variabile è in lettura e scrittura.
        /// </summary>
        ReadWrite = 1,

        /// <summary>
        /// La variabile è in sola scrittura.
        /// </summary>
        WriteOnly = 2,

        /// <summary>
        /// La variabile è visibile.
        /// </summary>
        VisibilityOnly = 3,

        NonAccessible = ReadOnly,
    }

    /// <summary>
    /// IO diretto delle variabili.
    /// </summary>
    public enum VarIO
    {
        /// <summary>
        /// La variabile non è legata all'IO diretto.
        /// </summary>
        None = 0,

        /// <summary>
        /// La variabile è legata all'IO diretto in lettura.
        /// </summary>
        Input = 1,

        /// <summary>
        /// La variabile è legata all'IO diretto in scrittura.
        /// </summary>
        Output = 2,

        NonAccessible = None,
    }

    /// <summary>
    /// Enumeratore che rappresenta il tipo di funzione della variabile.
    /// </summary>
    public enum VarFunctionType
    {
        /// <summary>
        /// Variabile di macchina, default.
        /// </summary>
        Machine = 0,

        /// <summary>
        /// Variabile di lavoro.
        /// </summary>
        Working = 1,

        File = Machine,

        UserGroups = Working,
    }
}
