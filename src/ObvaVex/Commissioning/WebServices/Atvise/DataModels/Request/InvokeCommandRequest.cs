/*
 * Request model holding the posted command text, unparsed.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class InvokeCommandRequest : AtviseRequest {
    public string command { get; set; }
  }
}
