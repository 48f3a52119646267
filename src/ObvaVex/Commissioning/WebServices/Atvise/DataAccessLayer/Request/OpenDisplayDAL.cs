/*
 * Copies displayName and navBarTitle from the parsed POST form into an OpenDisplayRequest as raw
 * strings. Each field stays null when its key is absent, and nothing else in the form is read.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class OpenDisplayDAL : AtviseRequestLoader<OpenDisplayRequest> {
    protected override OpenDisplayRequest ReadData(HttpValueCollection dataCollection) {
      var request = new OpenDisplayRequest();
      if (dataCollection.ContainsKey("displayName")) { request.displayName = dataCollection["displayName"]; }
      if (dataCollection.ContainsKey("navBarTitle")) { request.navBarTitle = dataCollection["navBarTitle"]; }
      
      return request;
  }
  }
}
