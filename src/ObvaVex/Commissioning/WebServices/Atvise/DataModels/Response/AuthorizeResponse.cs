/*
 * JSON reply for an authorize call, carrying one string result.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class AuthorizeResponse
    {
        public string result { get; set; }
    }
}
