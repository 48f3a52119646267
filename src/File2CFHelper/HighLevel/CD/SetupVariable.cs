namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// La classe rappresenta uno dei campi presenti nel layout del filtro per la visualizzazione delle variabili d'impianto.
    /// </summary>
    public class SetupVariable
    {
        /// <summary>
        /// Variable that contains the name of the variable.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Variabile che contiene il valore del field dell'interfaccia.
        /// </summary>
        private double value; 
        
        /// <summary>
        /// Visibilità del field.
        /// </summary>
        private VisibilityOption visibility;

        /// <summary>
        /// Uploadability del field.
        /// </summary>
        private UploadabilityOption uploadability;

        /// <summary>
        /// FirstStartup del field.
        /// </summary>
        private FirstStartupOption firstStartup;

        /// <summary>
        /// Initializes a new instance of the SetupVariable object.
        /// </summary>
        /// <param name="name">The name of the new variable.</param>
        public SetupVariable(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets or sets the variable name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore del field corrente.
        /// </summary>
        public double Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Ottiene o imposta la visibilità del field corrente.
        /// </summary>
        public VisibilityOption Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }

        /// <summary>
        /// Ottiene o imposta il field corrente è uploadable oppure NonUploadable.
        /// </summary>
        public UploadabilityOption Uploadability
        {
            get { return this.uploadability; }
            set { this.uploadability = value; }
        }

        /// <summary>
        /// Ottiene o imposta il field può essere modificato all'avvio oppure no.
        /// </summary>
        public FirstStartupOption FirstStartup
        {
            get { return this.firstStartup; }
            set { this.firstStartup = value; }
        }
    }
}
