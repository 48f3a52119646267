namespace File2CFHelper.HighLevel.CD
{
    using System.Collections.Generic;

    /// <summary>
    /// Classe che contiene le informazioni di una singola categoria di un'istanza di Configuration.
    /// Ogni categoria contiene un insieme di variabili che possono essere raggruppate all'interno di una categoria con lo scopo di scrivere interi gruppi di variabili.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Nome della categoria, la categoria predefinita è DEFAULT.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Albero delle variabili che appartengono ad una categoria.
        /// </summary>
        private Dictionary<string, string> variables;

        /// <summary>
        /// Nascondere la categoria, proprietà che indica se la categoria corrente viene visualizzata o meno. Una categoria visibile quando il numero di variabili visualizzabili è maggiore di zero.
        /// </summary>
        private bool hide;

        /// <summary>
        /// Costruisce la classe di tipo categoria per le variabili di un'istanza di Configuration.
        /// </summary>
        /// <param name="name">Nome della categoria che corrisponde alla chiave di un determinato dizionario di classi di tipo categoria contenuto all'interno di una categoria.</param>
        public Category(string name)
        {
            this.name = name;
            this.variables = new Dictionary<string, string>();
        }

        /// <summary>
        /// Ottiene o imposta il nome della categoria.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'insieme di tutte le variabili appartenenti ad una categoria.
        /// </summary>
        public Dictionary<string, string> Variables
        {
            get { return this.variables; }
            set { this.variables = value; }
        }

        /// <summary>
        /// Ottiene o imposta la proprietà che controlla se la categoria è nascosta oppure no.
        /// </summary>
        public bool Hide
        {
            get { return this.hide; }
            set { this.hide = value; }
        }
    }
}
