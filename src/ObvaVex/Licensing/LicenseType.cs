/*
 * The two kinds of license: a new one or a moved one.
 */
namespace ObvaVex.Licensing
{
    public enum LicenseType
    {
        NewLicense,
        MoveLicense
    }

}
