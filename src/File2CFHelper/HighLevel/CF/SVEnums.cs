namespace File2CFHelper.HighLevel.CF
{
    using System;
    
    /// <summary>
    /// Enum per la gestione del tipo della variabile di supervisore.
    /// </summary>
    public enum SVVarType
    {
        /// <summary>
        /// La variabile viene interpretata analogica.
        /// </summary>
        Analogic = 2,

        /// <summary>
        /// La variabile viene interpretata intera.
        /// </summary>
        Integer = 3,

        /// <summary>
        /// La variabile viene interpreta digitale.
        /// </summary>
        Digital = 1,

        /// <summary>
        /// La variabile viene interpretata come flag di allarme.
        /// </summary>
        Alarm = 4,

        /// <summary>
        /// La variabile viene considerata non interpretata.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Names the mobile conversions use: a bit (digital or alarm flag), a 16-bit analog value in tenths,
        /// a 32-bit integer, and a plain signed or unsigned 16-bit value.
        /// </summary>
        U1 = Digital, Boolean = Digital, BCD = Alarm, U16 = Analogic, Float = Analogic, U32 = Integer, Signed = 5,
    }

    /// <summary>
    /// Enum per la gestione della lettura/scrittura della variabile di supervisore.
    /// </summary>
    public enum SVVarRW
    {
        /// <summary>
        /// Variabili di sola lettura.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// Same as ReadOnly.
        /// </summary>
        Read = ReadOnly,

        /// <summary>
        /// Variabile di lettura/scrittura.
        /// </summary>
        ReadWrite = 3,

        /// <summary>
        /// La variabile viene scritta esclusivamente dall'OEM in Read/Write
        /// </summary>
        ReadWriteManifacturer = 11
    }
}
