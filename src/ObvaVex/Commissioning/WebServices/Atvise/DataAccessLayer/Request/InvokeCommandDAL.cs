/*
 * Fills an InvokeCommandRequest with the raw command string from the POST form that
 * ReadAtviseRequestData parses. A missing key leaves command null.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class InvokeCommandDAL : AtviseRequestLoader<InvokeCommandRequest> {
    protected override InvokeCommandRequest ReadData(HttpValueCollection dataCollection) {
      var request = new InvokeCommandRequest();
      if (dataCollection.ContainsKey("command")) { request.command = dataCollection["command"]; }

      return request;
    }
  }
}
