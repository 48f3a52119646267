namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request
{
    /// <summary>
    /// Enumeration with the possible atvise comand that can be invoked on atvise requests, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Execute_Command
    /// </summary>
    public static class InvokedCommand
    {
        public const string NFC_WRITE = "nfcWrite";
        public const string NFC_READ = "nfcRead";
        public const string EXPORT_ALARMS_LOG = "exportAlarmsLog";
    }
}
