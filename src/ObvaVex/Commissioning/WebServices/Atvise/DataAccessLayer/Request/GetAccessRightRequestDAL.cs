/*
 * Builds a GetAccessRightRequest whose rights set comes from the semicolon-separated "rights"
 * field. Without that field, rights stays null rather than empty.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.SystemWebUtility;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request {
  public class GetAccessRightRequestDAL : AtviseRequestLoader<GetAccessRightRequest> {
    protected override GetAccessRightRequest ReadData(HttpValueCollection dataCollection) {
      var request = new GetAccessRightRequest();
      if (dataCollection.ContainsKey("rights")) {
        // Entries are trimmed, blanks are dropped and duplicates are merged, so "read;
        // write;;read" gives {read, write}.
        request.rights = new HashSet<string>(dataCollection["rights"].Split(';')
          .Select(right => right.Trim())
          .Where(right => !string.IsNullOrEmpty(right)));
      }

      return request;
    }
  }
}
