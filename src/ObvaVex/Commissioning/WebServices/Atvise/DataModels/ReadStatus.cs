namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    /// <summary>
    /// Enumeration with the possible ATVise statuses when reading a "var" element, documented on:
    /// - https://documentation.atvise.com/atstudio150/437.core_content
    /// </summary>
    public enum ReadStatus
    {
        Good=0,
        Bad=1,
    }
}
