/*
 * Fills a CurrentStatusRequest from the parsed POST form. It copies displayName as raw text when
 * present and leaves it null otherwise, and ReadAtviseRequestData drives the call.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class CurrentStatusDAL : AtviseRequestLoader<CurrentStatusRequest> {
    protected override CurrentStatusRequest ReadData(HttpValueCollection dataCollection) {
      var request = new CurrentStatusRequest();
      if (dataCollection.ContainsKey("displayName")) { request.displayName = dataCollection["displayName"]; }

      return request;
    }
  }
}
