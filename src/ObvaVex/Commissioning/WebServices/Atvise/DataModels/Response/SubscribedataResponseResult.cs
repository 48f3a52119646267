/*
 * One subscription result: an integer error code and its text.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class SubscribedataResponseResult {
    public int error { get; set; }
    public string errorstring { get; set; }
  }
}
