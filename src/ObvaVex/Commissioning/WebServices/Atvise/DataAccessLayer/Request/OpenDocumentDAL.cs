/*
 * Builds an OpenDocumentRequest from the parsed POST form by copying keyword, path, bookmark and
 * navBarTitle verbatim. Any missing key leaves its field null, and form keys not listed here are
 * ignored.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class OpenDocumentDAL : AtviseRequestLoader<OpenDocumentRequest> {
    protected override OpenDocumentRequest ReadData(HttpValueCollection dataCollection) {
      var request = new OpenDocumentRequest();
      if (dataCollection.ContainsKey("keyword")) { request.keyword = dataCollection["keyword"]; }
      if (dataCollection.ContainsKey("path")) { request.path = dataCollection["path"]; }
      if (dataCollection.ContainsKey("bookmark")) { request.bookmark = dataCollection["bookmark"]; }
      if (dataCollection.ContainsKey("navBarTitle")) { request.navBarTitle = dataCollection["navBarTitle"]; }

      return request;
    }
  }
}
