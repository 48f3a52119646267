namespace File2CFHelper.HighLevel.CF
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// La classe Supervisor contiene i dati di sistema relativi ad un supervisore.
    /// </summary>
    [Browsable(true)]
    public class Supervisor
    {
        /// <summary>
        /// L'identificativo dell'hardware.
        /// </summary>
        private int hardwareID;

        /// <summary>
        /// L'identificativo dell'OEM.
        /// </summary>
        private int oemID;

        /// <summary>
        /// Le informazioni sulla versione del sw contenute nel dispositivo.
        /// </summary>
        private string softwareVersion = string.Empty;

        /// <summary>
        /// L'albero delle variabili del supervisore.
        /// </summary>
        private Dictionary<string, SVVariable> variables;

        /// <summary>
        /// Costruisce una nuova classe Supervisor.
        /// </summary>
        public Supervisor()
        {
            this.variables = new Dictionary<string, SVVariable>();
        }

        /// <summary>
        /// Ottiene o imposta l'identificativo dell'hardware.
        /// </summary>
        public int HardwareID
        {
            get { return this.hardwareID; }
            set { this.hardwareID = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'identificativo dell'OEM.
        /// </summary>
        public int OemID
        {
            get { return this.oemID; }
            set { this.oemID = value; }
        }

        /// <summary>
        /// Ottiene o imposta le informazioni sulla versione del sw contenute nel dispositivo.
        /// </summary>
        public string SoftwareVersion
        {
            get { return this.softwareVersion; }
            set { this.softwareVersion = value; }
        }

        /// <summary>
        /// Ottiene o imposta l'albero delle variabili.
        /// </summary>
        public Dictionary<string, SVVariable> Variables
        {
            get { return this.variables; }
            set { this.variables = value; }
        }
    }
}
