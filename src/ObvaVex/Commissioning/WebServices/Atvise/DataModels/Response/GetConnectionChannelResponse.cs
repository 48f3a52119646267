/*
 * JSON reply to a connection channel query, carrying one string result.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetConnectionChannelResponse
    {
        public string result { get; set; }
    }
}
