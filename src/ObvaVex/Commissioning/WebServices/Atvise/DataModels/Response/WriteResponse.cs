/*
 * Reply holding an array of WriteResult entries and an error code.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class WriteResponse {
    public WriteResult[] result { get; set; }
    public int error { get; set; }
  }
}
