namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// La classe rappresenta ogni singola variabile di watch.
    /// </summary>
    public class WatchVariable
    {
        /// <summary>
        /// La variabile deve essere visualizzata o meno.
        /// </summary>
        private bool watched;

        /// <summary>
        /// La variabile deve essere registrata con il timestamp o meno.
        /// </summary>
        private bool logged;

        /// <summary>
        /// La variabile deve essere visualizzata nel grafico oppure no.
        /// </summary>
        private bool graphed;

        /// <summary>
        /// Nome della variabile.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Variabile da visualizzare nell'eventListView del 2CFE o no.
        /// </summary>
        private bool bEventWatched;

        /// <summary>
        /// Costruisce una nuova istanza di WatchVariable.
        /// </summary>
        /// <param name="name">Il nome della variabile.</param>
        public WatchVariable(string name)
        {
            this.name = name;            
        }

        /// <summary>
        /// Ottiene o imposta se la variabile viene visualizzata o no.
        /// </summary>
        public bool Watched
        {
            get { return this.watched; }
            set { this.watched = value; }
        }
        
        /// <summary>
        /// Ottiene o imposta se la variabile deve essere riporta sul file di log o meno.
        /// </summary>
        public bool Logged
        {
            get { return this.logged; }
            set { this.logged = value; }
        }

        /// <summary>
        /// Ottiene o imposta se la variabile deve essere riportata all'interno del grafico oppure no.
        /// </summary>
        public bool Graphed
        {
            get { return this.graphed; }
            set { this.graphed = value; }
        }

        /// <summary>
        /// Ottiene o imposta se la variabile viene visualizzata nell'eventListView del 2CFE o meno.
        /// </summary>
        public bool EventWatched
        {
            get { return this.bEventWatched; }
            set { this.bEventWatched = value; }
        }

        /// <summary>
        /// Ottiene o imposta il nome della variabile.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
    }
}
