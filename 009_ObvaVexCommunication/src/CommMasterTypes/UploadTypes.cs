namespace ObvaVex.Communication.CommMasterTypes
{
    public enum UploadTypes : ushort
    {
        App = 1,
        Snapshot = 2,
        AppBlock = 3
    }
}
