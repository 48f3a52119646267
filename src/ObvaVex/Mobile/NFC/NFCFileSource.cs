/*
 * Implements INFCSource over a local file so tag code can run without hardware. Each read or write
 * opens its own stream on sourcePath. Errors are returned as the exception message and are not
 * thrown. Password and protection calls succeed without doing anything and report the tag as
 * unprotected, and the progress callbacks are never invoked.
 */
using ObvaVex.Mobile.NFC.Contracts;
using System;
using System.IO;
using System.Linq;

namespace ObvaVex.Mobile.NFC
{
    /// <summary>
    /// This implementation is useful only for tests
    /// </summary>
    public class NFCFileSource : DisposableEntity, INFCSource
    {
        private readonly string sourcePath;        

        public bool IsConnected => File.Exists(sourcePath);
        public string TagId { get; private set; }

        public NFCFileSource(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException(nameof(sourcePath));
            }
            this.sourcePath = sourcePath;
            // A new GUID is made per instance, so two sources on the same file still report
            // different tag ids.
            TagId = Guid.NewGuid().ToString();
        }

        public bool Authenticate(byte[] password)
        {
            return true;
        }

        public bool ChangePassword(byte[] currentPassword, byte[] newPassword, out bool isValidPassword)
        {
            isValidPassword = true;
            return true;
        }

        public bool IsPasswordManagementAvailable()
        {
            return false;
        }

        public bool IsProtected(out AuthStatus authenticationStatus)
        {
            authenticationStatus = AuthStatus.Unprotected;
            return false;
        }

        public string Read(int offset, int count, Action<int> progress, out byte[] data)
        {
            try
            {
                using (var br = new BinaryReader(new StreamReader(sourcePath).BaseStream))
                {
                    // ReadBytes returns fewer bytes when count runs past the end. For example,
                    // with a 10-byte file, offset 8 and count 5, data holds 2 bytes and the method
                    // still returns null.
                    br.BaseStream.Seek(offset, SeekOrigin.Begin);
                    data = br.ReadBytes(count);
                }
            }
            catch (Exception ex)
            {
                data = null;
                return ex.Message;
            }
            return null;
        }

        public string ReadAll(Action<int> progress, out byte[] data)
        {
            try
            {
                using (var br = new BinaryReader(new StreamReader(sourcePath).BaseStream))
                {
                    data = br.ReadBytes((int)br.BaseStream.Length);
                    return null;
                }
            }
            catch (Exception ex)
            {
                data = null;
                return ex.Message;
            }
        }

        public bool RemovePassword(byte[] password, out bool isValidPassword)
        {
            isValidPassword = true;
            return true;
        }

        public bool SetPassword(byte[] password)
        {
            return true;
        }

        public string Write(int offset, byte[] data, Action<int> progress)
        {
            try
            {
                byte[] actualValue;
                // The whole file must be read before the writer is opened, because opening a
                // StreamWriter on the path truncates it. An error from ReadAll is ignored and
                // leaves actualValue null.
                ReadAll(progress, out actualValue);
                // When there is no prior content or data is longer than the file, the file's
                // new content is exactly data.
                if (actualValue == null || actualValue.Length < data.Length)
                {
                    actualValue = data;
                }
                else
                {
                    // Data that would run past the end is trimmed so the file length never
                    // changes. For example, with a 10-byte file, offset 8 and 5 bytes of data,
                    // only the first 2 bytes are written at positions 8 and 9.
                    if (actualValue.Length < (offset + data.Length))
                    {
                        data = data.Take(actualValue.Length - offset).ToArray();
                    }
                    data.CopyTo(actualValue, offset);
                }

                using (var bw = new BinaryWriter(new StreamWriter(sourcePath).BaseStream))
                {
                    bw.Write(actualValue);
                }
            }
            catch (Exception ex)
            {
                data = null;
                return ex.Message;
            }
            return null;
        }

        public int Size()
        {
            try
            {
                using (var br = new BinaryReader(new StreamReader(sourcePath).BaseStream))
                {
                    return (int)br.BaseStream.Length;
                }
            }
            catch
            {
                // Any failure, such as a missing file, is reported as -1 rather than as an
                // exception.
                return -1;
            }
        }
    }
}
