/*
 * Reply with an array of subscription results and an overall error code.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class SubscribedataResponse {
    public SubscribedataResponseResult[] result { get; set; }
    public int error { get; set; }
  }
}
