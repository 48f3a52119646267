/*
 * Builds a key-definition request: a length byte at index 3, followed by the key bytes in reverse
 * order. The parameterless constructor builds no frame, so CryptKeyDefinitionResponse can fill the
 * same fields from a reply.
 */
using System;
using System.Linq;
using System.Text;
namespace ObvaVex.Commissioning.Mobile.Modbus
{

 
    public class CryptKeyDefinitionRequest : BootLoaderMessage
    {
        protected byte nByte;
        protected byte[] cryptKey;
        public byte NByte { get { return nByte; } }
        public byte[] CryptKey { get { return cryptKey; } }

        public CryptKeyDefinitionRequest()
        {
        }

        public CryptKeyDefinitionRequest(string cryptKey) : this(System.Text.Encoding.ASCII.GetBytes(cryptKey))
        {

        }


        public CryptKeyDefinitionRequest(byte[] cryptKey)
        {
            BuildFrame(3 + cryptKey.Length, 9);
            nByte = (byte)cryptKey.Length;
            this.cryptKey = new byte[cryptKey.Length];
            Array.Copy(cryptKey, this.cryptKey, cryptKey.Length);
            // This reassigns the parameter, not the field, so only the frame gets the reversed
            // order. For example, key 01 02 03 gives frame bytes 03 02 01 at indices 4-6, while
            // CryptKey stays 01 02 03.
            cryptKey = cryptKey.Reverse().ToArray();
            MessageFrame[3] = nByte;
            Array.Copy(cryptKey, 0, this.MessageFrame, 4, cryptKey.Length);
        }
    }
}
