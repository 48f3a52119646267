/*
 * Request model whose rights set holds trimmed, distinct right names.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public class GetAccessRightRequest : AtviseRequest {
    public ISet<string> rights { get; set; }
  }
}
