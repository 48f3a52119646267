namespace ObvaVex.Targeting
{
    public enum BinaryType
    {
        Unknown = 0, // unknown
        Boot = 1,
        OS = 2,
        Application = 3,

        // Other names of the types above
        BootLoader = Boot,
        Main = OS
    }
}
