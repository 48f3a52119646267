/*
 * Derives a parameter's numeric id from the string hash code of its name, so within one running
 * process equal names give equal ids and lookups by id must recompute it for each parameter.
 */
using ObvaVex.Commissioning.BusinessModels;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.Services
{
    public static class PriberoCGIUtilities
    {
        public static int GetParameterGeneratedId(Parameter parameter)
        {
            return parameter.Name.GetHashCode();
        }
    }
}
