/*
 * Request model with a shortened parameter name plus raw index and values strings.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class EditMultistateParameterRequest : AtviseRequest {
    public string paramName { get; set; }
    public string index { get; set; }
    public string values { get; set; }
  }
}
