/*
 * JSON reply to an access right query with one boolean result.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetAccessRightResponse
    {
        public bool result { get; set; }
    }
}
