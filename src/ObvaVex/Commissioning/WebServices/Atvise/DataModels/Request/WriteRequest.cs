/*
 * Adds an object value array beside the inherited address array.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class WriteRequest : ReadRequest {
    public object[] value { get; set; }
  }
}
