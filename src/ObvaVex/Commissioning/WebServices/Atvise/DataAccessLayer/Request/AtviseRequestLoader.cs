using System.IO;
using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public abstract class AtviseRequestLoader<TAtviseRequest>
    where TAtviseRequest : AtviseRequest {
    /// <summary>
    ///   Read the <paramref name="dataCollection" /> to generate a Request Data Object
    /// </summary>
    /// <param name="dataCollection"> POST data collection </param>
    /// <returns> The Data Request object </returns>
    protected abstract TAtviseRequest ReadData(HttpValueCollection dataCollection);
    public TAtviseRequest ReadAtviseRequestData(HttpListenerRequest request) {
      string content = null;
      using (var receiveStream = new StreamReader(request.InputStream, request.ContentEncoding))
        content = receiveStream.ReadToEnd();

      return ReadData(HttpUtility.ParseQueryString(content));
    }
  }
}
