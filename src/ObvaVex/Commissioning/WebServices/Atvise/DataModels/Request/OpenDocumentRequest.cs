/*
 * Request model with four raw strings: path, keyword, bookmark and navBarTitle.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class OpenDocumentRequest : AtviseRequest {
    public string path { get; set; }
    public string keyword { get; set; }
    public string bookmark { get; set; }
    public string navBarTitle { get; set; }
  }
}
