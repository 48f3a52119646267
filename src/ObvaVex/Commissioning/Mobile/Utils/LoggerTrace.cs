/*
 * Collects trace lines in one static StringBuilder shared by the whole process, adding a line
 * break after each line. ToString returns the accumulated text and Clear empties it.
 */
using System.Text;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class LoggerTrace
    {
        static StringBuilder builder = new StringBuilder();

        public static void Write( params string[] lines )
        {
            foreach( string line in lines )
            {
                builder.AppendLine( line );
            }
        }

        public new static string ToString() => builder.ToString();

        public static void Clear() => builder.Clear();

    }
}
