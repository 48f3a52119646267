/*
 * Contract for a tag that can be read, written and password-managed. In NFCFileSource, Read,
 * ReadAll and Write return null on success or an error message on failure, and data comes back
 * through out parameters.
 */
using System;

namespace ObvaVex.Mobile.NFC.Contracts
{
    public interface INFCSource : IDisposable
    {
        bool IsConnected { get; }
        string TagId { get; }

        bool IsPasswordManagementAvailable();
        bool IsProtected(out AuthStatus authenticationStatus);
        bool Authenticate(byte[] password);
        bool SetPassword(byte[] password);
        bool ChangePassword(byte[] currentPassword, byte[] newPassword, out bool isValidPassword);
        bool RemovePassword(byte[] password, out bool isValidPassword);
        string Read(int offset, int count, Action<int> progress, out byte[] data);
        string ReadAll(Action<int> progress, out byte[] data);
        string Write(int offset, byte[] data, Action<int> progress);
        /// <summary>
        /// NFCFileSource returns the byte length here, or -1 on failure.
        /// </summary>
        int Size();
    }
}
