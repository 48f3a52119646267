namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of getStatus command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Get_Current_Status
    /// </summary>
    public enum CurrentStatusResult
    {
        processed = 0,
        notProcessed = 1,
    }
}
