namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    /// <summary>
    /// Enumeration with the possible atvise CL levels (based on security of connection).
    /// </summary>
    public enum CertificationLevel
    {
        basic=0,
        advanced=1,
        scada=2,
        multipoint=3
    }
}
