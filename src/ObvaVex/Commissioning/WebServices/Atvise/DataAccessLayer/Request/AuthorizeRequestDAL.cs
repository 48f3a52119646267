/*
 * Builds an AuthorizeRequest from the form pairs that ReadAtviseRequestData parses out of the POST
 * body. The "data" value is copied verbatim, and a missing key leaves data null.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class AuthorizeRequestDAL : AtviseRequestLoader<AuthorizeRequest> {
    protected override AuthorizeRequest ReadData(HttpValueCollection dataCollection) {
      var request = new AuthorizeRequest();
      if (dataCollection.ContainsKey("data")) { request.data = dataCollection["data"]; }

      return request;
    }
  }
}
