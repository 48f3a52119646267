namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    /// <summary>
    /// Enumeration that wraps the ATVise login methods documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#1_Device_Credentials
    /// </summary>
    public enum LoginMethod
    {
        http = 0,
        form = 1,
        none = 2,
    }
}
