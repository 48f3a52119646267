namespace File2CFHelper.HighLevel.CD
{
    /// <summary>
    /// Rappresenta una singola condizione determinata al verificarsi della stessa e quindi all'esecuzione del determinato comportamento.
    /// </summary>
    public class Condition
    {
        /// <summary>
        /// Nome della condtion.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Riferimento alla variabile a sinistra.
        /// </summary>
        private string var1 = string.Empty;

        /// <summary>
        /// Operazione da eseguire.
        /// </summary>
        private int op;

        /// <summary>
        /// Riferimento alla prima variabile a destra.
        /// </summary>
        private string var2a = string.Empty;

        /// <summary>
        /// Riferimento alla seconda variabile a destra.
        /// </summary>
        private string var2b = string.Empty;

        /// <summary>
        /// Prima costante a destra.
        /// </summary>
        private double constA;

        /// <summary>
        /// Seconda costante a destra.
        /// </summary>
        private double constB;

        /// <summary>
        /// ISntanzia una condizione.
        /// </summary>
        /// <param name="name">nome della condizione.</param>
        public Condition(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Ottiene o imposta il nome della condizione.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta la variabile a sinistra.
        /// </summary>
        public string Var1
        {
            get { return this.var1; }
            set { this.var1 = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'operazione da eseguire.
        /// </summary>
        public int Op
        {
            get { return this.op; }
            set { this.op = value; }
        }

        /// <summary>
        /// Ottiene o imposta la prima variabile.
        /// </summary>
        public string Var2a
        {
            get { return this.var2a; }
            set { this.var2a = value; }
        }

        /// <summary>
        /// Ottiene o imposta la seconda variabile.
        /// </summary>
        public string Var2b
        {
            get { return this.var2b; }
            set { this.var2b = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore della prima costante.
        /// </summary>
        public double ConstA
        {
            get { return this.constA; }
            set { this.constA = value; }
        }

        /// <summary>
        /// Ottiene o imposta il valore della seconda costante.
        /// </summary>
        public double ConstB
        {
            get { return this.constB; }
            set { this.constB = value; }
        }
    }
}
