/*
 * One write result: an integer error code and an error string.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class WriteResult {
    public int error { get; set; }
    public string errorstring { get; set; }
  }
}
