/*
 * Serial line speeds whose enum values equal their numeric rates, so a cast to int gives the speed
 * directly. The Description strings are read by DescriptionEnumConverter for display. RATE_115200
 * at the end shares its value with Baud_115200, so it has no value of its own.
 */
using System.ComponentModel;

namespace ObvaVex.Communication.CommMasterTypes
{
    [TypeConverter(typeof(ObvaVex.DescriptionEnumConverter))]
    public enum Baudrates
    {
        /// <summary>
        /// Members run from the fastest rate down to the slowest.
        /// </summary>
        [System.ComponentModel.Description("375000")]
        Baud_375000 = 375000,
        [System.ComponentModel.Description("115200")]
        Baud_115200 = 115200,
        [System.ComponentModel.Description("57600")]
        Baud_57600 = 57600,
        [System.ComponentModel.Description("38400")]
        Baud_38400 = 38400,
        [System.ComponentModel.Description("19200")]
        Baud_19200 = 19200,
        [System.ComponentModel.Description("9600")]
        Baud_9600 = 9600,
        [System.ComponentModel.Description("4800")]
        Baud_4800 = 4800,
        [System.ComponentModel.Description("2400")]
        Baud_2400 = 2400,
        [System.ComponentModel.Description("1200")]
        Baud_1200 = 1200,

        // Other names of the rates above
        RATE_115200 = Baud_115200
    }
}
