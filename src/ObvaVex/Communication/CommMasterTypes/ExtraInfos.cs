namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// List of informations that require extra downloads 
    /// to be fetched from the device
    /// </summary>
	public enum ExtraInfos
	{
        MaxSerialSpeedSupported
	}
}
