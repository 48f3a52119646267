/*
 * Request model with a single paramName string and no other data.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetConnectionChannelRequest : AtviseRequest {
    public string paramName { get; set; }
  }
}
