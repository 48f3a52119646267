/*
 * Builds an EditMultistateParameterRequest from parsed POST fields. The parameter name is
 * shortened through ParameterInfoDAL, while index and values stay raw strings, with no numeric
 * parsing or splitting.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class EditMultistateParameterRequestDAL : AtviseRequestLoader<EditMultistateParameterRequest> {
    protected override EditMultistateParameterRequest ReadData(HttpValueCollection dataCollection) {
      var request = new EditMultistateParameterRequest();
      if (dataCollection.ContainsKey("paramName")) {
        // For example "Drive/Speed" becomes "Speed", and "a | Speed" becomes "Speed".
        request.paramName = ParameterInfoDAL.GetParameterNameFromAtviseString(dataCollection["paramName"]);
      }
      
      if (dataCollection.ContainsKey("index")) {
        request.index = dataCollection["index"];
      }

      if (dataCollection.ContainsKey("values")) {
        request.values = dataCollection["values"];
      }

      return request;
    }
  }
}
