/*
 * Request model holding the shortened name of the parameter to edit.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class EditParameterRequest : AtviseRequest {
    public string paramName { get; set; }
  }
}
