/*
 * Fills a SetVarRequest from the POST form. varValue is declared as object but receives the posted
 * string unchanged, so no number or boolean conversion takes place here.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class SetVarRequestDAL : AtviseRequestLoader<SetVarRequest> {
    protected override SetVarRequest ReadData(HttpValueCollection dataCollection) {
      var request = new SetVarRequest();
      if (dataCollection.ContainsKey("varName")) {
        request.varName = dataCollection["varName"];
      }
      
      if (dataCollection.ContainsKey("varValue")) {
        request.varValue = dataCollection["varValue"];
      }

      return request;
    }
  }
}
