/*
 * Request model pairing an info name with an optional parameter string.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetDeviceInfoRequest : AtviseRequest {
    public string infoName { get; set; }
    public string infoParam { get; set; }
  }
}
