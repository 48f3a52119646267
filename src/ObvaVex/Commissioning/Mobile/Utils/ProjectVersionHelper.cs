/*
 * Converts a 4-byte project version to dotted text and back. The first three bytes are numbers;
 * the fourth is an optional character, where 0 means none. For example, {1,2,3,0} gives "1.2.3"
 * and {1,2,3,98} gives "1.2.3.b".
 */
using System;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class ProjectVersionHelper
    {
        public static string ToString( byte[] data )
        {
            if( data.Length != 4 )
            {
                throw new Exception( "Invalid Length" );
            }

            string result = $"{(int)data[0]}.{(int)data[1]}.{(int)data[2]}";
            if( data[3] != 0 )
            {
                result = $"{result}.{(char)data[3]}";
            }

            return result;
        }

        public static byte[] ToByteArray( string data )
        {
            var segments = data.Split( '.' );
            if( segments.Length != 3 && segments.Length != 4 )
            {
                throw new Exception( "Invalid Length" );
            }

            // With three segments, byte 3 stays 0, so "1.2.3" round-trips to {1,2,3,0} and back to
            // "1.2.3".
            byte[] result = new byte[4];
            for( int i = 0; i < segments.Length; i++ )
            {
                switch( i )
                {
                    case 3:
                        // char.Parse requires exactly one character here, and byte.Parse above
                        // throws for values over 255 or for non-numeric text.
                        result[i] = (byte)char.Parse( segments[i] );
                        break;
                    default:
                        result[i] = byte.Parse( segments[i] );
                        break;
                }
            }

            return result;
        }

    }
}
