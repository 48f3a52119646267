/*
 * Reads a key and value pair from the parsed POST form into a SetAppConfigRequest, both as raw
 * strings. Each stays null when its form key is missing, and the two fields are read
 * independently.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class SetAppConfigDAL : AtviseRequestLoader<SetAppConfigRequest> {
    protected override SetAppConfigRequest ReadData(HttpValueCollection dataCollection) {
      var request = new SetAppConfigRequest();
      if (dataCollection.ContainsKey("key")) {
        request.key = dataCollection["key"];
      }
      
      if (dataCollection.ContainsKey("value")) {
        request.value = dataCollection["value"];
      }

      return request;
    }
  }
}
