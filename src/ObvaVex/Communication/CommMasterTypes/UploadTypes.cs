namespace ObvaVex.Communication.CommMasterTypes
{
    public enum UploadTypes : ushort
    {
        App = 1,
        Snapshot = 2,
        AppBlock = 3,

        // Other names of the types above
        Application = App,
        BlockDataCompressed = AppBlock,
        Etc = AppBlock
    }
}
