namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IPdfOpener
    {
        /// <summary>
        /// Prepare and show pdf file.
        /// </summary>
        /// <param name="filePath"></param>
        void OpenPDF(string filePath);
    }
}
