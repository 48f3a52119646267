/*
 * Request model with a subscription id and an array of addresses.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class SubscribedataRequest : AtviseRequest {
    public string subscriptionid { get; set; }
    public string[] address { get; set; }
  }
}
