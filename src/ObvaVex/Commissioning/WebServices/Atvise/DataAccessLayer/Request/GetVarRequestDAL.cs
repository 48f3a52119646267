/*
 * Copies the varName field of the parsed POST form into a GetVarRequest with no trimming or
 * validation. If the key is absent, varName remains null.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetVarRequestDAL : AtviseRequestLoader<GetVarRequest> {
    protected override GetVarRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetVarRequest();
      if (dataCollection.ContainsKey("varName")) {
        request.varName = dataCollection["varName"];
      }

      return request;
    }
  }
}
