/*
 * Request model carrying one configuration key and its string value.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class SetAppConfigRequest : AtviseRequest {
    public string key { get; set; }
    public string value { get; set; }
  }
}
