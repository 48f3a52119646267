/*
 * Holds one translation entry: an order number and four text fields, each starting as an empty
 * string.
 */
namespace File2CFHelper.HighLevel.CT
{
    public class Translation
    {
        /// <summary>
        /// File2CT uses Order as the dictionary key when loading, so changing Order afterwards does
        /// not move the entry; FillRawData writes the new value out, and the next load keys the
        /// entry there.
        /// </summary>
        private int order;

        private string comment = "";

        private string description = "";

        private string shortDescription = "";

        private string longDescription = "";

        public Translation(int order)
        {
            this.order = order;
        }

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public string ShortDescription
        {
            get { return shortDescription; }
            set { shortDescription = value; }
        }

        public string LongDescription
        {
            get { return longDescription; }
            set { longDescription = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

    }
}
