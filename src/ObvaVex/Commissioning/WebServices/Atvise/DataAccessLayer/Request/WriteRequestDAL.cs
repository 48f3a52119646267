/*
 * Fills a WriteRequest with the posted address list and value list, read from the repeated
 * "address[]" and "value[]" keys. The value strings land in an object array, and the two arrays
 * are read independently, each null if its key is absent.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class WriteRequestDAL : AtviseRequestLoader<WriteRequest> {
    private static string KeyAddress = "address[]";
    private static string KeyValue = "value[]";

    protected override WriteRequest ReadData(HttpValueCollection dataCollection) {
      var request = new WriteRequest();
      if (dataCollection.ContainsKey(KeyAddress)) { request.address = dataCollection.GetValues(KeyAddress); }

      if (dataCollection.ContainsKey(KeyValue)) { request.value = dataCollection.GetValues(KeyValue); }

      return request;
    }
  }
}
