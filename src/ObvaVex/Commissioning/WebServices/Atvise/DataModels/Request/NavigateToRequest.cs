/*
 * Request model with four plain strings, a preset string, and an array of trimmed parameter names.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class NavigateToRequest : AtviseRequest {
    public string page { get; set; }
    public string title { get; set; }
    public string tags { get; set; }
    public string search { get; set; }
    public string[] paramList { get; set; }
    public string presetList { get; set; }
  }
}
