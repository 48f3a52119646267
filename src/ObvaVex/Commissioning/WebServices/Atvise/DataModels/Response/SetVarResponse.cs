/*
 * Reply carrying only a boolean result flag.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class SetVarResponse {
    public bool result { get; set; }
  }
}
