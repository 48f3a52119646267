/*
 * Builds a GetMultistateTextValueRequest holding only the parameter name. The name is shortened by
 * ParameterInfoDAL.GetParameterNameFromAtviseString, for example "Drive/Speed" to "Speed", and
 * stays null without a paramName key.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetMultistateTextValueRequestDAL : AtviseRequestLoader<GetMultistateTextValueRequest> {
    protected override GetMultistateTextValueRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetMultistateTextValueRequest();
      if (dataCollection.ContainsKey("paramName")) {
        request.paramName = ParameterInfoDAL.GetParameterNameFromAtviseString(dataCollection["paramName"]);
      }
      return request;
    }
  }
}
