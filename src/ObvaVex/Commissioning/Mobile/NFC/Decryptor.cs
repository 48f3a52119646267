using System;

namespace ObvaVex.Commissioning.Mobile.NFC
{
    /// <summary>
    /// The decryptor of the NFC data, made from the certificate of the product package and the OEM id of
    /// the tag. No code in the tree decrypts tag data through it, so the encrypted format is unknown and
    /// the class holds only what it is made from.
    /// </summary>
    public class Decryptor
    {
        private readonly string certificatePath;
        private readonly Guid oemId;

        /// <summary>
        /// Creates the decryptor of a product.
        /// </summary>
        /// <param name="certificatePath">The path of the certificate of the product package.</param>
        /// <param name="oemId">The OEM id of the tag.</param>
        public Decryptor(string certificatePath, Guid oemId)
        {
            this.certificatePath = certificatePath;
            this.oemId = oemId;
        }
    }
}
