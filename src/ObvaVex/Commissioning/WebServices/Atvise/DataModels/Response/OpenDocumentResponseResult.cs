namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    /// <summary>
    /// Enumeration with the possible atvise results of openDocument command response, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Simple_Document_example_for_html_wordpad_and_grahpics
    /// </summary>
    public enum OpenDocumentResponseResult
    {
        found = 0,
        notFoundPath = 1,
    }
}
