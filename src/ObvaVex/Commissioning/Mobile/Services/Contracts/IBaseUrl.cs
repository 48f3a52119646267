/*
 * A single parameterless Get method that returns a string.
 */
namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IBaseUrl
    {
        string Get();
    }
}
