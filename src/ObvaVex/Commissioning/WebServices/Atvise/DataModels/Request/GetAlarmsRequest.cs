/*
 * Request model with two flags, both false unless the form sets them.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetAlarmsRequest : AtviseRequest {
    public bool getActive { get; set; }
    public bool getHistory { get; set; }
  }
}
