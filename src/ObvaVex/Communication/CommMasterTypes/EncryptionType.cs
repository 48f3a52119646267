namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Encryption algorithm
    /// </summary>
    public enum EncryptionType : byte
    {
        None = 0,
        AES = 1,
        RSA = 2,
        Speck = 3,

        // Other names of the algorithms above
        Plain = None
    }
}
