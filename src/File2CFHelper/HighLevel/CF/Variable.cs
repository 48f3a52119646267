namespace File2CFHelper.HighLevel.CF
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Classe che rappresenta una variabile all'interno di un file 2CF.
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// Nome della variabile.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Dimensioni in elementi della variabile. 16 in caso di variabili scalari. Il primo elemento dell'array è la profondità minore o uguale a 15.
        /// </summary>
        private int dimension = 16;

        /// <summary>
        /// Dimensione in bit della variabile.
        /// </summary>
        private int length = 16;

        /// <summary>
        /// Posizione della variabile all'interno di una parola.
        /// </summary>
        private int bitPosition;

        /// <summary>
        /// Indirizzo della variabile all'interno della memoria dell'HMI.
        /// </summary>
        private int address;

        /// <summary>
        /// Tipo della variabile 0 analogico, 1 intero, 2 digitale.
        /// </summary>
        private VarType type;

        /// <summary>
        /// Stringa con le dimensioni in cui è suddiviso il vettore.
        /// </summary>
        private string items = "0";

        /// <summary>
        /// Stringa con le basi dei vari elementi che costituiscono l'array.
        /// </summary>
        private string itemsBases = "0";

        /// <summary>
        /// Lettura/scrittura della variabile.
        /// </summary>
        private VarRW rw = VarRW.ReadWrite;

        /// <summary>
        /// Livello di accesso alla variabile.
        /// </summary>
        private int accessLevel;

        /// <summary>
        /// Se true variabile con segno altrimenti senza segno.
        /// </summary>
        private bool signed = true;

        /// <summary>
        /// Minimo ammissibile per la variabile.
        /// </summary>
        private double min;

        /// <summary>
        /// Massimo ammissibile per la variabile.
        /// </summary>
        private double max;

        /// <summary>
        /// Nome della variabile da utilizzare al posto del minimo ammissibile impostato (in decimiali). Visto dalla parte WIN ha senso per le variabili che lette in lettura ritornano il minimo della variabile in esame.
        /// </summary>
        private string minRif = string.Empty;

        /// <summary>
        /// Nome della variabile da utilizzare al posto del massimo ammissibile impostato (in decimali). Visto dalla parte WIN ha senso per le variabili che lette in lettura ritornano il massimo della variabile in esame.
        /// </summary>
        private string maxRif = string.Empty;

        /// <summary>
        /// True si la variabile non salvata in memoria non volatile.
        /// </summary>
        private bool @volatile;

        /// <summary>
        /// Valore predefinito della variabile.
        /// </summary>
        private double @default;

        /// <summary>
        /// Visibilità della variabile: Mask maschera l'azione di lettura e quella di scrittura, VisC partendo dal nome operatore impostato maschera l'azione di lettura e quella di scrittura, VisF partendo dal nome operatore impostato maschera l'azione di scrittura.
        /// </summary>
        private VarVisibility visibility;

        /// <summary>
        /// Stringa di visualizzazione con il formato e unità di misura.
        /// </summary>
        private string viewFormat = string.Empty;

        /// <summary>
        /// Formato di visualizzazione con virgola mobile della variabile.
        /// </summary>
        private int fieldFormat = 0;

        /// <summary>
        /// Parametro per l'ordinamento della variabile.
        /// </summary>
        private int order;

        /// <summary>
        /// Numero di sequenza di lettura della variabile in caso di IO diretto.
        /// </summary>
        private int readSeq;

        /// <summary>
        /// Numero di sequenza di scrittura della variabile in caso di IO diretto.
        /// </summary>
        private int writeSeq;

        /// <summary>
        /// True allora si va ad annullare l'azione del processo.
        /// </summary>
        private bool force;

        /// <summary>
        /// True se la virtualizzazione è abilitata.
        /// </summary>
        private bool virtualizable;

        /// <summary>
        /// 0 no IO diretto, 1 lettura diretta, 2 scrittura diretta.
        /// </summary>
        private VarIO io;

        /// <summary>
        /// Numero paginatore analogici che concorre a legare la variabile in caso di lettura/scrittura diretta.
        /// </summary>
        private int channel;

        /// <summary>
        /// Variabili di allarme non attiva per l'MCGS.
        /// </summary>
        private bool alarm;

        /// <summary>
        /// Variabili di allarme resettabile o meno.
        /// </summary>
        private bool alarmResetable;

        /// <summary>
        /// Descrizione della variabile.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Chiave di descrizione della variabile nel caso si debba utilizzare un file di linua oppure viene messo il nome stesso della variabile.
        /// </summary>
        private string descriptionKey = string.Empty;

        /// <summary>
        /// Variabile che contiene un'espressione custom di valutazione in lettura della variabile.
        /// </summary>
        private Evaluation evaluateReadCode;

        /// <summary>
        /// Variabile che contiene un'espressione custom di valutazione in scrittura della variabile.
        /// </summary>
        private Evaluation evaluateWriteCode;

        /// <summary>
        /// Variabile che contiene un'espressione custom di valutazione in scrittura della variabile di scrittura raw.
        /// </summary>
        private Evaluation evaluateRawWriteCode;

        /// <summary>
        /// Nome della variabile padre che gestisce il livello piramidale dell'albero delle variabili.
        /// </summary>
        private string father = string.Empty;

        /// <summary>
        /// Tipo di funzione associata alla variabile.
        /// </summary>
        private VarFunctionType functionType;

        /// <summary>
        /// Indirizzo visibilty della variabile.
        /// </summary>
        private int visibilityAddress;

        /// <summary>
        /// Lunghezza visibilty della variabile.
        /// </summary>
        private int visibilityLength;

        /// <summary>
        /// Bit visibilty della variabile.
        /// </summary>
        private int visibilityBitPosition;

        /// <summary>
        /// Visibilità di default associata alla variabile.
        /// </summary>
        private VarVisibility visibilityDefault;

        /// <summary>
        /// Indirizzo uploadability della variabile.
        /// </summary>
        private int uploadabilityAddress;

        /// <summary>
        /// Lunghezza uploadability della variabile.
        /// </summary>
        private int uploadabilityLength;

        /// <summary>
        /// Bit uploadability della variabile.
        /// </summary>
        private int uploadabilityBitPosition;

        /// <summary>
        /// Uploadability di default associato alla variabile.
        /// </summary>
        private VarUploadability uploadabilityDefault;

        /// <summary>
        /// Uploadability associato alla variabile.
        /// </summary>
        private VarUploadability uploadability;

        /// <summary>
        /// Indirizzo firstStartup della variabile.
        /// </summary>
        private int firstStartupAddress;

        /// <summary>
        /// Lunghezza firstStartup della variabile.
        /// </summary>
        private int firstStartupLength;

        /// <summary>
        /// Bit firstStartup della variabile.
        /// </summary>
        private int firstStartupBitPosition;

        /// <summary>
        /// FirstStartup di default associato alla variabile.
        /// </summary>
        private VarFirstStartup firstStartupDefault;

        /// <summary>
        /// FirstStartup associato alla variabile.
        /// </summary>
        private VarFirstStartup firstStartup;

        /// <summary>
        /// Numero di indice easy della variabile il valore -1 non importato nello SCADA.
        /// </summary>
        private int easyIndex;

        /// <summary>
        /// Costruisce la variabile inizializzando anche la struttura interna di dati mediante il nome passato come parametro.
        /// </summary>
        /// <param name="name">Nome della variabile in costruzione.</param>
        public Variable(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Ottiene o imposta il nome della variabile
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta la dimensione di dimensione fisica.
        /// </summary>
        public int Dimension
        {
            get { return this.dimension; }
            set { this.dimension = value; }
        }

        /// <summary>
        /// Ottiene o imposta la lunghezza in bit della variabile.
        /// </summary>
        public int Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        /// <summary>
        /// Ottiene o imposta la posizione del bit della variabile all'interno della parola. Off per tutte le variabili diverse da quelle digitali (bitfield di altra natura).
        /// </summary>
        public int BitPosition
        {
            get { return this.bitPosition; }
            set { this.bitPosition = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indirizzo puntato dalla variabile all'interno della memoria di nostra competenza.
        /// </summary>
        public int Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        /// Ottiene o imposta il tipo della variabile: analogica o intera o digitale.
        /// </summary>
        public VarType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Ottiene o imposta il vettore con le dimensioni di tutti m le dimensioni dell'array.
        /// </summary>
        public string Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        /// <summary>
        /// Ottiene o imposta con le basi dei vari elementi che costituiscono l'array.
        /// </summary>
        public string ItemsBases
        {
            get { return this.itemsBases; }
            set { this.itemsBases = value; }
        }

        /// <summary>
        /// Ottiene o imposta lettura/scrittura associabile alla variabile: in sola lettura, lettura e scrittura, in sola scrittura o solo visibilità.
        /// </summary>
        public VarRW RW
        {
            get { return this.rw; }
            set { this.rw = value; }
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
        /// Ottiene o imposta se variabile con segno.
        /// </summary>
        public bool Signed
        {
            get { return this.signed; }
            set { this.signed = value; }
        }

        /// <summary>
        /// Ottiene o imposta il minimo ammissibile per la variabile.
        /// </summary>
        public double Min
        {
            get { return this.min; }
            set { this.min = value; }
        }

        /// <summary>
        /// Ottiene o imposta il massimo ammissibile per la variabile.
        /// </summary>
        public double Max
        {
            get { return this.max; }
            set { this.max = value; }
        }

        /// <summary>
        /// Ottiene o imposta la variabile di riferimento per minimo.
        /// </summary>
        public string MinRif
        {
            get { return this.minRif; }
            set { this.minRif = value; }
        }

        /// <summary>
        /// Ottiene o imposta la variabile di riferimento per il massimo.
        /// </summary>
        public string MaxRif
        {
            get { return this.maxRif; }
            set { this.maxRif = value; }
        }

        /// <summary>
        /// Ottiene o imposta se variabile non salvata in memoria non volatile.
        /// </summary>
        public bool Volatile
        {
            get { return this.@volatile; }
            set { this.@volatile = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore di default della variabile.
        /// </summary>
        public double Default
        {
            get { return this.@default; }
            set { this.@default = value; }
        }

        /// <summary>
        /// Ottiene o imposta la visibilità della variabile.
        /// </summary>
        public VarVisibility Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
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
        /// Ottiene o imposta il formato di visualizzazione con virgola mobile della variabile.
        /// </summary>
        public int FieldFormat
        {
            get { return this.fieldFormat; }
            set { this.fieldFormat = value; }
        }

        /// <summary>
        /// Ottiene o imposta il riferimento di ordinamento della variabile.
        /// </summary>
        public int Order
        {
            get { return this.order; }
            set { this.order = value; }
        }

        /// <summary>
        /// Ottiene o imposta la sequenza di lettura della variabile.
        /// </summary>
        public int ReadSeq
        {
            get { return this.readSeq; }
            set { this.readSeq = value; }
        }

        /// <summary>
        /// Ottiene o imposta la sequenza di scrittura della variabile.
        /// </summary>
        public int WriteSeq
        {
            get { return this.writeSeq; }
            set { this.writeSeq = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'annullamento dell'azione del processo alla scrittura
        /// </summary>
        public bool Force
        {
            get { return this.force; }
            set { this.force = value; }
        }

        /// <summary>
        /// Ottiene o imposta se la virtualizzazione è abilitata.
        /// </summary>
        public bool Virtualizable
        {
            get { return this.virtualizable; }
            set { this.virtualizable = value; }
        }

        /// <summary>
        /// Ottiene o imposta se no IO diretto oppure lettura diretta o scrittura diretta.
        /// </summary>
        public VarIO IO
        {
            get { return this.io; }
            set { this.io = value; }
        }

        /// <summary>
        /// Ottiene o imposta il paginatore analogici che concorre a legare la variabile in caso di lettura/scrittura diretta.
        /// </summary>
        public int Channel
        {
            get { return this.channel; }
            set { this.channel = value; }
        }

        /// <summary>
        /// Ottiene o imposta se variabile d'allarme non attiva per l'MGCS.
        /// </summary>
        public bool Alarm
        {
            get { return this.alarm; }
            set { this.alarm = value; }
        }

        /// <summary>
        /// Ottiene o imposta se variabile d'allarme resettabile o meno.
        /// </summary>
        public bool AlarmResetable
        {
            get { return this.alarmResetable; }
            set { this.alarmResetable = value; }
        }

        /// <summary>
        /// Ottiene o imposta la descrizione della variabile.
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Ottiene o imposta la chiave di descrizione della variabile.
        /// </summary>
        public string DescriptionKey
        {
            get { return this.descriptionKey; }
            set { this.descriptionKey = value; }
        }

        /// <summary>
        /// Ottiene o imposta un'espressione custom di valutazione in lettura della variabile.
        /// </summary>
        public Evaluation EvaluateReadCode
        {
            get { return this.evaluateReadCode; }
            set { this.evaluateReadCode = value; }
        }

        /// <summary>
        /// Ottiene o imposta un'espressione custom di valutazione in scrittura della variabile.
        /// </summary>
        public Evaluation EvaluateWriteCode
        {
            get { return this.evaluateWriteCode; }
            set { this.evaluateWriteCode = value; }
        }

        /// <summary>
        /// Ottiene o imposta un'espressione custom di valutazione in scrittura della variabile di scrittura raw.
        /// </summary>
        public Evaluation EvaluateRawWriteCode
        {
            get { return this.evaluateRawWriteCode; }
            set { this.evaluateRawWriteCode = value; }
        }

        /// <summary>
        /// Ottiene o imposta il padre nel caso sia variabile interna di un vettore di strutture (livello piramidale).
        /// </summary>
        public string Father
        {
            get { return this.father; }
            set { this.father = value; }
        }

        /// <summary>
        /// Ottiene o imposta il tipo della variabile funzione: se è una funzione di macchina o di work.
        /// </summary>
        public VarFunctionType FunctionType
        {
            get { return this.functionType; }
            set { this.functionType = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indirizzo iniziale della variabile visibility appartenente alla struttura dati figlia.
        /// </summary>
        public int VisibilityAddress
        {
            get { return this.visibilityAddress; }
            set { this.visibilityAddress = value; }
        }

        /// <summary>
        /// Ottiene o imposta la lunghezza in bit della variabile visibility appartenente alla struttura dati figlia.
        /// </summary>
        public int VisibilityLength
        {
            get { return this.visibilityLength; }
            set { this.visibilityLength = value; }
        }

        /// <summary>
        /// Ottiene o imposta la posizione del bit iniziale della variabile visibility appartenente alla struttura dati figlia.
        /// </summary>
        public int VisibilityBitPosition
        {
            get { return this.visibilityBitPosition; }
            set { this.visibilityBitPosition = value; }
        }

        /// <summary>
        /// Ottiene o impsota la visibilità di default appartenente alla struttura dati figlia.
        /// </summary>
        public VarVisibility VisibilityDefault
        {
            get { return this.visibilityDefault; }
            set { this.visibilityDefault = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indirizzo iniziale della variabile uploadability appartenente alla struttura dati figlia.
        /// </summary>
        public int UploadabilityAddress
        {
            get { return this.uploadabilityAddress; }
            set { this.uploadabilityAddress = value; }
        }

        /// <summary>
        /// Ottiene o imposta la lunghezza in bit della variabile uploadability appartenente alla struttura dati figlia.
        /// </summary>
        public int UploadabilityLength
        {
            get { return this.uploadabilityLength; }
            set { this.uploadabilityLength = value; }
        }

        /// <summary>
        /// Ottiene o imposta la posizione del bit iniziale della variabile uploadability appartenente alla struttura dati figlia.
        /// </summary>
        public int UploadabilityBitPosition
        {
            get { return this.uploadabilityBitPosition; }
            set { this.uploadabilityBitPosition = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'uploadability di default appartenente alla struttura dati figlia.
        /// </summary>
        public VarUploadability UploadabilityDefault
        {
            get { return this.uploadabilityDefault; }
            set { this.uploadabilityDefault = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'uploadability.
        /// </summary>
        public VarUploadability Uploadability
        {
            get { return this.uploadability; }
            set { this.uploadability = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indirizzo iniziale della variabile firstStartup appartenente alla struttura dati figlia.
        /// </summary>
        public int FirstStartupAddress
        {
            get { return this.firstStartupAddress; }
            set { this.firstStartupAddress = value; }
        }

        /// <summary>
        /// Ottiene o imposta la lunghezza in bit della variabile firstStartup appartenente alla struttura dati figlia.
        /// </summary>
        public int FirstStartupLength
        {
            get { return this.firstStartupLength; }
            set { this.firstStartupLength = value; }
        }

        /// <summary>
        /// Ottiene o imposta la posizione del bit iniziale della variabile firstStartup appartenente alla struttura dati figlia.
        /// </summary>
        public int FirstStartupBitPosition
        {
            get { return this.firstStartupBitPosition; }
            set { this.firstStartupBitPosition = value; }
        }

        /// <summary>
        /// Ottiene o imposta il firstStartup di default appartenente alla struttura dati figlia.
        /// </summary>
        public VarFirstStartup FirstStartupDefault
        {
            get { return this.firstStartupDefault; }
            set { this.firstStartupDefault = value; }
        }

        /// <summary>
        /// Ottiene o imposta il primo avvio completo.
        /// </summary>
        public VarFirstStartup FirstStartup
        {
            get { return this.firstStartup; }
            set { this.firstStartup = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'indice EASY HMI.
        /// </summary>
        public int EasyIndex
        {
            get { return this.easyIndex; }
            set { this.easyIndex = value; }
        }

        /// <summary>
        /// Ottiene la dimensione delle componenti dell'array in formato numerico.
        /// </summary>
        public int[] ItemsDimensions
        {
            get
            {
                string[] tmp = this.items.Split(',');
                int[] tmpInt = new int[tmp.Length];
                for (int i = 0; i < tmp.Length; ++i)
                    tmpInt[i] = Convert.ToInt32(tmp[i]);
                return tmpInt;
            }
            set
            {
                string[] tmpInt = new string[value.Length];
                for (int i = 0; i < value.Length; ++i)
                    tmpInt[i] = value[i].ToString();
                this.items = string.Join(",", tmpInt);
            }
        }
    }
}
