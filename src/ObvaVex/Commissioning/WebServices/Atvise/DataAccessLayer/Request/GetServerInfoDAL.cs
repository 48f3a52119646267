/*
 * Fills a GetServerInfoRequest with the infoName and infoParam strings taken unchanged from the
 * parsed POST form. Each field is read on its own and remains null if its key was not posted.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetServerInfoDAL : AtviseRequestLoader<GetServerInfoRequest> {
    protected override GetServerInfoRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetServerInfoRequest();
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
