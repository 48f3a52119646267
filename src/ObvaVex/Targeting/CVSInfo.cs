namespace ObvaVex.Targeting
{
    public class CVSInfo
    {
        #region Instance Properties

        public string Name;
        public bool IsModified;
        public string Revision;

        #endregion
    }
}
