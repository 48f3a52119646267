namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>A manual of the workspace package</summary>
    public class Manual
    {
        /// <summary>Kinds of manual</summary>
        public enum ManualType
        {
            /// <summary>A PDF document</summary>
            PDF,
            /// <summary>A folder of HTML pages</summary>
            HTML,

            // Other names of the kinds above
            Pdf = PDF,
            Html = HTML
        }

        /// <summary>Manual name</summary>
        public string Name { get; set; }
        /// <summary>Path of the document or of the folder</summary>
        public string Path { get; set; }
        /// <summary>Kind of manual</summary>
        public ManualType Type { get; set; }
    }
}
