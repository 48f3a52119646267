/*
 * SaveFile target: raw bytes (File and CCF alias Bin) or template export.
 */
namespace Zalmerio.CCFile
{
    public enum OutputType
    {
        Bin = 0,
        Export = 1,
        File = Bin,
        CCF = Bin
    }
}
