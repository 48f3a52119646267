/*
 * Writes each element of a ushort array in order through BinaryWriter.Write, two little-endian
 * bytes per element.
 */
using System.IO;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class BinaryWriterExtensions
    {
        public static void WriteUshortArray( this BinaryWriter w, ushort[] value )
        {
            for( int i = 0; i < value.Length; i++ )
            {
                w.Write( value[i] );
            }
        }
    }
}
