namespace ObvaVex.Utils
{
    public struct PosixZoneInfo
    {
        public string Zone { get; set; }

        public string Posix { get; set; }

        public PosixZoneInfo(string zone, string posix)
        {
            Zone = zone;
            Posix = posix;
        }
    }
}
