/*
 * Request model whose varValue is typed object, though its loader stores a string.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class SetVarRequest : AtviseRequest {
    public string varName { get; set; }
    public object varValue { get; set; }
  }
}
