using ObvaVex.Utils;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Base of the data stored as XML files that can be encrypted</summary>
    /// <remarks>
    /// An encrypted file holds the Base64 text made by <see cref="CryptographyUtils.AesEncrypt"/> from the XML text;
    /// a file whose text starts with '&lt;' is plain XML. Both kinds are loaded.
    /// </remarks>
    /// <typeparam name="T">Type of the stored data.</typeparam>
    public abstract class SecuredData<T> where T : SecuredData<T>
    {
        /// <summary>Password of the encrypted files</summary>
        private const string Password = "ObvaVex.Commissioning.SecuredData";

        /// <summary>Determines if the data was loaded from a plain XML file</summary>
        [XmlIgnore] public bool LoadedUnencrypted { get; private set; }

        /// <summary>Loads the data from a file</summary>
        /// <param name="filePath">File path.</param>
        public static T Load(string filePath)
        {
            return Load(File.ReadAllBytes(filePath));
        }

        /// <summary>Loads the data from the content of a file</summary>
        /// <param name="content">File content, plain or encrypted.</param>
        public static T Load(byte[] content)
        {
            string text = Encoding.UTF8.GetString(content).Trim('\uFEFF', ' ', '\t', '\r', '\n');
            bool unencrypted = text.StartsWith("<");
            if (!unencrypted)
                text = CryptographyUtils.AesDecrypt(text, Password);

            T data = XmlUtils.FromXml<T>(Encoding.UTF8.GetBytes(text));
            data.LoadedUnencrypted = unencrypted;
            return data;
        }

        /// <summary>Gets the content of the file of the data</summary>
        /// <param name="encrypt">Encrypts the content.</param>
        public byte[] GetBytes(bool encrypt = true)
        {
            string text = XmlUtils.ToXml((T)this, true);
            if (encrypt)
                text = CryptographyUtils.AesEncrypt(text, Password);
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>Saves the data to a file</summary>
        /// <param name="filePath">File path.</param>
        /// <param name="encrypt">Encrypts the file.</param>
        public void Save(string filePath, bool encrypt = true)
        {
            File.WriteAllBytes(filePath, GetBytes(encrypt));
        }
    }
}
