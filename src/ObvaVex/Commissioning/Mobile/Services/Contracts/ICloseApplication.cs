/*
 * A single parameterless CloseApplication method that returns nothing.
 */
namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
