/*
 * Event data holding two read-only flags: whether authentication succeeded and whether the tag is
 * password protected. Both are fixed at construction.
 */
using System;

namespace ObvaVex.Mobile.NFC.Events
{
    public class AuthenticationEventArg : EventArgs
    {
        private bool isAuthenticated;
        private bool isPasswordProtected;

        public bool IsAuthenticated => isAuthenticated;
        public bool IsPasswordProtected => isPasswordProtected;

        public AuthenticationEventArg(bool isAuthenticated, bool isPasswordProtected)
        {
            this.isAuthenticated = isAuthenticated;
            this.isPasswordProtected = isPasswordProtected;
        }
    }
}
