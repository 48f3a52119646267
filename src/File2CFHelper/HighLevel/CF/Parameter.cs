/*
 * Holds one name/value pair of strings, both starting empty.
 */
namespace File2CFHelper.HighLevel.CF
{
    public class Parameter
    {
        private string name = "";
        private string value = "";

        public Parameter()
        {

        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Value
        {
            get { return value; }
            // this.value is needed because the setter's implicit value parameter hides the field.
            set { this.value = value; }
        }
    }
}
