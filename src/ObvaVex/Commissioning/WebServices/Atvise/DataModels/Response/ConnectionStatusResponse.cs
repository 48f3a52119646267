/*
 * JSON reply for a connection status query with one boolean result.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class ConnectionStatusResponse
    {
        public bool result { get; set; }
    }
}
