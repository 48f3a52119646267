/*
 * Builds a NavigateToRequest from the parsed POST form. Page, title, tags, search and presetList
 * are copied as raw strings, while the repeated "paramList[]" key becomes an array of names.
 */
using System.Linq;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class NavigateToDAL : AtviseRequestLoader<NavigateToRequest> {

    protected override NavigateToRequest ReadData(HttpValueCollection dataCollection) {
      var request = new NavigateToRequest();
      if (dataCollection.ContainsKey("page")) { request.page = dataCollection["page"]; }
      if (dataCollection.ContainsKey("title")) { request.title = dataCollection["title"]; }
      if (dataCollection.ContainsKey("tags")) { request.tags = dataCollection["tags"]; }
      if (dataCollection.ContainsKey("search")) { request.search = dataCollection["search"]; }
      // Every value posted under "paramList[]" is read with GetValues and passed one by one
      // through AtviseUtilities.GetParameterTrimmedName. Without that key, paramList stays null.
      if (dataCollection.ContainsKey("paramList[]")) {request.paramList = dataCollection.GetValues("paramList[]").Select(s => AtviseUtilities.GetParameterTrimmedName(s)).ToArray();}
      if (dataCollection.ContainsKey("presetList")) { request.presetList = dataCollection["presetList"]; }
      return request;
    }

  }
}
