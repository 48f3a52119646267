/*
 * Request model holding one posted variable name string.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetVarRequest : AtviseRequest {
    public string varName { get; set; }
  }
}
