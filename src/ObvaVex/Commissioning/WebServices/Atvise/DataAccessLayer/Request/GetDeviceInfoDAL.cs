/*
 * Copies infoName and infoParam from the parsed POST form into a GetDeviceInfoRequest as raw
 * strings. Either stays null when its key is missing, and ReadAtviseRequestData on the base class
 * supplies the form.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetDeviceInfoDAL : AtviseRequestLoader<GetDeviceInfoRequest> {
    protected override GetDeviceInfoRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetDeviceInfoRequest();
      if (dataCollection.ContainsKey("infoName")) {
        request.infoName = dataCollection["infoName"];
      }
      
      if (dataCollection.ContainsKey("infoParam")) {
        request.infoParam = dataCollection["infoParam"];
      }

      return request;
    }
  }
}
