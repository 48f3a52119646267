namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of navigateTo command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Navigation_Command
    /// </summary>
    public enum NavigateToResponseResult
    {
        shown = 0,
        notShown = 1,
    }
}
