/*
 * JSON reply carrying the text of a multistate parameter value.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetMultistateTextValueResponse
    {
        public string result { get; set; }
    }
}
