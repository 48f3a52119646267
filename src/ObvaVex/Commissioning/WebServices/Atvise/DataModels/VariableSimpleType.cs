namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    /// <summary>
    /// Enumeration with the possible ATVise data value types, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#3_Get_Current_Status
    /// </summary>
    public enum VariableSimpleType
    {
        BOOLEAN = 0,
        NUMBER = 1,
        STRING = 2,
    }
}
