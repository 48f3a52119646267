namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of editMultistateParameter command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Edit_multi-state_Parameter
    /// </summary>
    public enum EditMultistateParameterResponseResult
    {
        found = 0,
        notFoundParam = 1,
    }
}
