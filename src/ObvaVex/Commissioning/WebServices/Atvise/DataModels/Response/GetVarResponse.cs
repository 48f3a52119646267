/*
 * JSON reply to a variable read; result is untyped and is null when the variable is not found.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetVarResponse
    {
        public object result { get; set; }
    }
}
