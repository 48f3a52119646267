/*
 * Selects the password that ChangePassword alters: binary or connection.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public enum PasswordType
    {
        Binary,
        Connection
    }
}
