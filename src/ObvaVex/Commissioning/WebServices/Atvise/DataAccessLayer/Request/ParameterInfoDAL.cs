/*
 * Builds a ParameterInfoRequest and holds the name reducer that the other parameter loaders call.
 * paramInfo is copied raw.
 */
using System.Linq;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class ParameterInfoDAL : AtviseRequestLoader<ParameterInfoRequest> {
    protected override ParameterInfoRequest ReadData(HttpValueCollection dataCollection) {
      var request = new ParameterInfoRequest();
      if (dataCollection.ContainsKey("paramName")) {
        request.paramName = GetParameterNameFromAtviseString(dataCollection["paramName"]);
      }

      if (dataCollection.ContainsKey("paramInfo")) {
        request.paramInfo = dataCollection["paramInfo"];
      }

      return request;
    }

    /// <summary>
    /// A '|' is checked first, so "x|y | Speed" gives "Speed". A leading '/' keeps the whole
    /// string. Otherwise everything up to the first '/' is dropped, so "Drive/Speed/Max" gives
    /// "Speed/Max", while "Speed" stays "Speed".
    /// </summary>
    public static string GetParameterNameFromAtviseString(string fullPathName) {
      if (fullPathName.Contains("|")) { return fullPathName.Split('|').Last().Trim(); }
      if (fullPathName.StartsWith("/")) { return fullPathName; }
      return fullPathName.Substring(fullPathName.IndexOf('/') + 1);
    }
  }
}
