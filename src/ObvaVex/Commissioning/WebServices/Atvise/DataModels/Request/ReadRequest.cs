/*
 * Request model with the posted address list; WriteRequest extends it.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class ReadRequest : AtviseRequest {
    public string[] address { get; set; }
  }
}
