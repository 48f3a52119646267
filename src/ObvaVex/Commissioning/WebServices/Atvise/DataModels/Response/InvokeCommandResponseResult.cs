namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of invokeCommand command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Execute_Command
    /// </summary>
    public enum InvokeCommandResponseResult
    {
        executed = 0,
        notExcecuted = 1,
        Fail = 2,
        Success = 3,
    }
}
