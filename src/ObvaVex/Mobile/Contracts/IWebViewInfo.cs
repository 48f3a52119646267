/*
 * Contract for reporting the current web view's name and version, returned as an immutable
 * WebViewInfo pair.
 */
namespace ObvaVex.Mobile.Contracts
{
    public class WebViewInfo
    {
        public string Name { get; }
        public string Version { get; }
        public WebViewInfo(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }

    public interface IWebViewInfo
    {        
        WebViewInfo GetCurrent();
    }
}
