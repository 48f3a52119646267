/*
 * Reads the getActive and getHistory flags from the parsed POST form into a GetAlarmsRequest.
 * Missing keys leave them false.
 */
using System;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetAlarmsRequestDAL : AtviseRequestLoader<GetAlarmsRequest> {
    protected override GetAlarmsRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetAlarmsRequest();
      if (dataCollection.ContainsKey("getActive")) {
        // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
        // FormatException on text such as "1".
        request.getActive = Convert.ToBoolean(dataCollection["getActive"]);
      }

      if (dataCollection.ContainsKey("getHistory")) {
        request.getHistory = Convert.ToBoolean(dataCollection["getHistory"]);
      }

      return request;
    }
  }
}
