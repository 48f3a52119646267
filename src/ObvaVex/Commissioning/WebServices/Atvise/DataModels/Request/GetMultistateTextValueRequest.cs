/*
 * Request model holding the shortened name of a multistate parameter.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetMultistateTextValueRequest : AtviseRequest {
    public string paramName { get; set; }
  }
}
