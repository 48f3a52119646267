/*
 * Reads only paramName from the parsed POST body into an EditParameterRequest and shortens it with
 * ParameterInfoDAL.GetParameterNameFromAtviseString. When the key is absent the field stays null,
 * and no other field is read.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class EditParameterRequestDAL : AtviseRequestLoader<EditParameterRequest> {
    protected override EditParameterRequest ReadData(HttpValueCollection dataCollection) {
      var request = new EditParameterRequest();
      if (dataCollection.ContainsKey("paramName")) {
        request.paramName = ParameterInfoDAL.GetParameterNameFromAtviseString(dataCollection["paramName"]);
      }

      return request;
    }
  }
}
