/*
 * Builds a SubscribedataRequest from the POST form. The repeated "address[]" key becomes the
 * address array, and subscriptionid is copied as a string; either field stays null when its key is
 * missing.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class SubscribedataRequestDAL : AtviseRequestLoader<SubscribedataRequest> {
    private static string KeyAddress = "address[]";
    protected override SubscribedataRequest ReadData(HttpValueCollection dataCollection) {
      var request = new SubscribedataRequest();
      if (dataCollection.ContainsKey(KeyAddress)) { request.address = dataCollection.GetValues(KeyAddress); }

      if (dataCollection.ContainsKey("subscriptionid")) { request.subscriptionid = dataCollection["subscriptionid"]; }

      return request;
    }
  }
}
