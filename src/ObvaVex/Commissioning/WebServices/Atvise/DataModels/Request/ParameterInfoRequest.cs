/*
 * Request model with a shortened parameter name and a raw paramInfo string.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class ParameterInfoRequest : AtviseRequest {
    public string paramName { get; set; }
    public string paramInfo { get; set; }
  }
}
