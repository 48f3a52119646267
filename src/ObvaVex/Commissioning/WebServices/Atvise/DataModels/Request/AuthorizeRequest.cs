/*
 * Request model carrying the raw "data" string from the form.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class AuthorizeRequest : AtviseRequest {
    public string data { get; set; }
  }
}
