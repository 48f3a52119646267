/*
 * Request model holding the displayName string posted by the client.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class CurrentStatusRequest : AtviseRequest {
    public string displayName { get; set; }
  }
}
