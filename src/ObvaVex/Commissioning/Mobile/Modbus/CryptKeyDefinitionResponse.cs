/*
 * Parses a key-definition reply into the inherited NByte and CryptKey, undoing the byte reversal
 * so CryptKey comes out in the order the request was given.
 */
using System;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class CryptKeyDefinitionResponse : CryptKeyDefinitionRequest
    {
        public CryptKeyDefinitionResponse()
        {
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            nByte = MessageFrame[3];
            // The count must equal exactly the number of bytes after index 3, so any extra or
            // missing byte raises WrongFrameExp.
            if(nByte != MessageFrame.Length - 4)
            {
                throw WrongFrameExp;
            }
            cryptKey = new byte[nByte];
            Array.Copy(MessageFrame, 4, cryptKey, 0, nByte);
            cryptKey = cryptKey.Reverse().ToArray();
     }
    }
}
