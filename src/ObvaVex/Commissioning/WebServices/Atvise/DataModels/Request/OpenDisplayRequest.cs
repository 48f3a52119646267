/*
 * Request model with a display name and a navigation bar title.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class OpenDisplayRequest : AtviseRequest {
    public string displayName { get; set; }
    public string navBarTitle { get; set; }
  }
}
