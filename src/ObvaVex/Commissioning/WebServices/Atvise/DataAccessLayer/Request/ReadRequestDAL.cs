/*
 * Collects every value posted under the repeated "address[]" key into the address array of a
 * ReadRequest. KeyAddress holds that key, and without it address stays null.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class ReadRequestDAL : AtviseRequestLoader<ReadRequest> {
    private static string KeyAddress = "address[]";
    protected override ReadRequest ReadData(HttpValueCollection dataCollection) {
      var request = new ReadRequest();
      if (dataCollection.ContainsKey(KeyAddress)) { request.address = dataCollection.GetValues(KeyAddress); }

      return request;
    }
  }
}
