namespace File2CFHelper.HighLevel.CF
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Classe che rappresenta una singola variabile di supervisore.
    /// </summary>
    [Browsable(true)]
    public class SVVariable : ICloneable
    {
        /// <summary>
        /// Nome della variabile di supervisore.
        /// </summary>
        private string name;

        /// <summary>
        /// Dimensione dell'array, 16 di default che sta per scalare
        /// </summary>
        private int dimension = 16;

        /// <summary>
        /// Dimensione della variabile, se type è digitale dovrebbe avere dimensione 16.
        /// </summary>
        private int length = 16;

        /// <summary>
        /// Posizione del bit della variabile all'interno di una parola a 16 bit
        /// </summary>
        private int bitPosition;

        /// <summary>
        /// Indice della variabile in lettura.
        /// </summary>
        private int index;

        /// <summary>
        /// Indice della variabile in scrittura.
        /// </summary>
        private int indexWrite;

        /// <summary>
        /// Tipo della variabile, di default è analogica.
        /// </summary>
        private SVVarType type = SVVarType.Analogic;

        /// <summary>
        /// Lettura scrittura della variabile, di default lettura/scrittura.
        /// </summary>
        private SVVarRW rw = SVVarRW.ReadWrite;

        /// <summary>
        /// Variabile con segno o meno, di default è con segno.
        /// </summary>
        private bool signed = true;

        /// <summary>
        /// Minimo ammissibile per la variabile.
        /// </summary>
        private int min = 0;

        /// <summary>
        /// Massimo ammissibile per la variabile.
        /// </summary>
        private int max = 0;

        /// <summary>
        /// Stringa che rappresenta il nome della variabile letta dal supervisore che rappresenta il min della variabile in questione.
        /// </summary>
        private string minRifName = string.Empty;

        /// <summary>
        /// Stringa che rappresenta il nome della variabile letta dal supervisore che rappresenta il max della variabile in questione.
        /// </summary>
        private string maxRifName = string.Empty;

        /// <summary>
        /// Valore predefinito della variabile, se non viene caricata oppure c'è un errore in lettura la variabile assume questo valore.
        /// </summary>
        private int @default;

        /// <summary>
        /// Stringa di visualizzazione con il formato e l'unità di misura.
        /// </summary>
        private string viewFormat = string.Empty;

        /// <summary>
        /// Formato di visualizzazione con virgola mobile della variabile.
        /// </summary>
        private int fieldFormat = 0;

        /// <summary>
        /// Chiave di descrizione della variabile nel caso si debba utilizzare un file di linua oppure viene messo il nome stesso della variabile.
        /// </summary>
        private string descriptionKey = string.Empty;

        /// <summary>
        /// Categoria a cui fa riferimento la variabile.
        /// </summary>
        private int category = 0;

        /// <summary>
        /// Categoria di export della variabile.
        /// </summary>
        private string categoryforexport = string.Empty;

        /// <summary>
        /// Categoria custom di una determinata variabile
        /// </summary>
        private string customcategory = string.Empty;

        /// <summary>
        /// Unità di misura custom di una variabile
        /// </summary>
        private string customunit = string.Empty;

        /// <summary>
        /// Visibilità della variabile.
        /// </summary>
        private string visibility = "NONE";

        /// <summary>
        /// Priorità che la variabile ha nella visualizzazione grafica.
        /// </summary>
        private int priority = 0;

        /// <summary>
        /// Intero da interpretare come degree unit di 16 bit per rappresentare la misura.
        /// </summary>
        private int unit = 0;

        /// <summary>
        /// La variabile è su relè o no.
        /// </summary>
        private bool realy;

        /// <summary>
        /// La variabile è soggetta a history o no.
        /// </summary>
        private bool history;

        /// <summary>
        /// Classe di profondità dell'history.
        /// </summary>
        private int historyDepth;

        /// <summary>
        /// Classe di frequenza dell'history.
        /// </summary>
        private int historyFrequency;

        /// <summary>
        /// Classe di variazione dell'history.
        /// </summary>
        private int historyVariation;

        /// <summary>
        /// Appartiene ad un gruppo logico o no.
        /// </summary>
        private bool haccp;

        /// <summary>
        /// Costruisce una nuova istanza di SVVariable.
        /// </summary>
        /// <param name="name">Il nome della variabile di supervisore.</param>
        public SVVariable(string name)
        {
            this.name = name;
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
        /// Ottiene o imposta il dimensione scalare o vettore.
        /// </summary>
        public int Dimension
        {
            get { return this.dimension; }
            set { this.dimension = value; }
        }

        /// <summary>
        /// Ottiene o imposta la lunghezza della variabile in bit.
        /// </summary>
        public int Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        /// <summary>
        /// Ottiene o imposta la posizione del bit in una parola
        /// </summary>
        public int BitPosition
        {
            get { return this.bitPosition; }
            set { this.bitPosition = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indice in lettura della variabile.
        /// </summary>
        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indice in scrittura della variabile.
        /// </summary>
        public int IndexWrite
        {
            get { return this.indexWrite; }
            set { this.indexWrite = value; }
        }

        /// <summary>
        /// Ottiene o imposta il tipo della variabile.
        /// </summary>
        public SVVarType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Ottiene o impsota la scrittura o lettura della variabile.
        /// </summary>
        public SVVarRW RW
        {
            get { return this.rw; }
            set { this.rw = value; }
        }

        /// <summary>
        /// Ottiene o imposta se la variabile è con segno o meno.
        /// </summary>
        public bool Signed
        {
            get { return this.signed; }
            set { this.signed = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore minimo della variabile.
        /// </summary>
        public int Min
        {
            get { return this.min; }
            set { this.min = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore massimo della variabile.
        /// </summary>
        public int Max
        {
            get { return this.max; }
            set { this.max = value; }
        }

        /// <summary>
        /// Ottiene o imposta la riferimento per il valore minimo della variabile.
        /// </summary>
        public string MinRifName
        {
            get { return this.minRifName; }
            set { this.minRifName = value; }
        }

        /// <summary>
        /// Ottiene o imposta il riferimento per il valore massimo della variabile.
        /// </summary>
        public string MaxRifName
        {
            get { return this.maxRifName; }
            set { this.maxRifName = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore di default della variabile.
        /// </summary>
        public int Default
        {
            get { return this.@default; }
            set { this.@default = value; }
        }

        /// <summary>
        /// Ottiene o imposta il formato di visualizzazione della variabile.
        /// </summary>
        public string ViewFormat
        {
            get { return this.viewFormat; }
            set { this.viewFormat = value; }
        }

        /// <summary>
        /// Ottiene o imposta il formato di visualizzazione con virgola mobile.
        /// </summary>
        public int FieldFormat
        {
            get { return this.fieldFormat; }
            set { this.fieldFormat = value; }
        }

        /// <summary>
        /// Ottiene o imposta a descrizione della variabile.
        /// </summary>
        public string DescriptionKey
        {
            get { return this.descriptionKey; }
            set { this.descriptionKey = value; }
        }

        /// <summary>
        /// Ottiene o imposta la categoria della variabile.
        /// </summary>
        public int Category
        {
            get { return this.category; }
            set { this.category = value; }
        }

        /// <summary>
        /// Ottiene o imposta la categoria di export della variabile.
        /// </summary>
        public string CategoryForExport
        {
            get { return this.categoryforexport; }
            set { this.categoryforexport = value; }
        }

        /// <summary>
        /// Ottiene o imposta una categoria custom di export della variabile.
        /// </summary>
        public string CustomCategory
        {
            get { return this.customcategory; }
            set { this.customcategory = value; }
        }

        /// <summary>
        /// Ottiene o imposta una unità di vista custom di export.
        /// </summary>
        public string CustomUnit
        {
            get { return this.customunit; }
            set { this.customunit = value; }
        }

        /// <summary>
        /// Ottiene o imposta la visibilità di una variabile di stato.
        /// </summary>
        public string Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }

        /// <summary>
        /// Ottiene o imposta la priorità della variabile per la visualizzazione.
        /// </summary>
        public int Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }

        /// <summary>
        /// Ottiene o imposta il codice unità di misura della variabile.
        /// </summary>
        public int Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// Ottiene o imposta se è una variabile su relè o no.
        /// </summary>
        public bool Relay
        {
            get { return this.realy; }
            set { this.realy = value; }
        }

        /// <summary>
        /// Ottiene o imposta se è una variabile di cui fare l'history o no.
        /// </summary>
        public bool History
        {
            get { return this.history; }
            set { this.history = value; }
        }

        /// <summary>
        /// Ottiene o imposta la clsse profondità dell'history.
        /// </summary>
        public int HistoryDepth
        {
            get { return this.historyDepth; }
            set { this.historyDepth = value; }
        }

        /// <summary>
        /// Ottiene o imposta la classe di frequenza dell'history.
        /// </summary>
        public int HistoryFrequency
        {
            get { return this.historyFrequency; }
            set { this.historyFrequency = value; }
        }

        /// <summary>
        /// Ottiene o imposta la classe di variazione dell'history.
        /// </summary>
        public int HistoryVariation
        {
            get { return this.historyVariation; }
            set { this.historyVariation = value; }
        }

        /// <summary>
        /// Ottiene o imposta se è una variabile di un gruppo logico oppure no.
        /// </summary>
        public bool HACCP
        {
            get { return this.haccp; }
            set { this.haccp = value; }
        }

        /// <summary>
        /// Clona attualmente la variabile istanziata.
        /// </summary>
        /// <returns>Se tutto ok ritorna la variabile clonata.</returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
