namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of editParameter command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Edit_Parameter
    /// </summary>
    public enum EditParameterResponseResult
    {
        found = 0,
        notFoundParam = 1,
    }
}
