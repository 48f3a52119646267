namespace File2CFHelper.HighLevel.CD
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Sezione del livello di accesso alle pagine
    /// </summary>
    public class AccessLevel
    {
        /// <summary>
        /// Nome del livello di accesso
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Livello associato
        /// </summary>
        private int level;

        /// <summary>
        /// Password di accesso
        /// </summary>
        private string password = string.Empty;

        /// <summary>
        /// Chiave di cifratura DES
        /// </summary>
        private byte[] Key = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// Chiave di sequenza DES
        /// </summary>
        private byte[] IV = new byte[] { 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE, 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE };

        /// <summary>
        /// Inizializza una nuova instanza di AccessLevel
        /// </summary>
        /// <param name="name">Nome del livello di accesso</param>
        public AccessLevel(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Ottiene o imposta il nome del livello di accesso
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Ottiene o imposta il livello di accesso associato
        /// </summary>
        public int Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        /// <summary>
        /// Ottiene o imposta la passwprd di accesso
        /// </summary>
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        /// <summary>
        /// Cifra un testo con DES
        /// </summary>
        /// <param name="text">Testo da cifrare</param>
        /// <returns>Testo cifrato in base64</returns>
        public string DESEncrypt(string text)
        {
            DES des = new DESCryptoServiceProvider();

            MemoryStream memStream = new MemoryStream();
            CryptoStream crStream = new CryptoStream(memStream, des.CreateEncryptor(this.Key, this.IV), CryptoStreamMode.Write);

            byte[] arrBytesText = System.Text.Encoding.UTF8.GetBytes(text);
            crStream.Write(arrBytesText, 0, arrBytesText.Length);
            crStream.FlushFinalBlock();
            crStream.Close();

            return System.Convert.ToBase64String(memStream.ToArray());
        }
        /// <summary>
        /// Decifra un testo con DES
        /// </summary>
        /// <param name="text">Testo da decifrare codificato in base64</param>
        /// <returns>Il testo decifrato</returns>
        public string DESDecrypt(string text)
        {
            byte[] arrBytesIn = Convert.FromBase64String(text);
            DES des = new DESCryptoServiceProvider();
            var transformadora = des.CreateDecryptor(Key, IV);
            CryptoStream crStream = new CryptoStream(new MemoryStream(arrBytesIn),transformadora, CryptoStreamMode.Read);
            byte[] arrBytesOut = new byte[arrBytesIn.Length];
            int total = 0;
            int read;
            while (total < arrBytesOut.Length && (read = crStream.Read(arrBytesOut, total, arrBytesOut.Length - total)) > 0)
            {
                total += read;
            }
            crStream.Close();
            return Encoding.UTF8.GetString(arrBytesOut, 0, total).TrimEnd('\0');
        }
    }
}
