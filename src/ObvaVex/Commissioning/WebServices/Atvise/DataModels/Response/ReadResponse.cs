/*
 * Reply holding an array of ReadResult entries and an integer error code.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using Newtonsoft.Json;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class ReadResponse {
    public ReadResult[] result { get; set; }
    public int error { get; set; }
  }
}
