namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of paramInfo command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Read_Single_Parameter_Info
    /// </summary>
    public enum ParameterInfoResponseResult
    {
        found = 0,
        notFoundParam = 1,
        notFoundInfo = 2
    }
}
