using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public static class AtviseUtilities
    {
        /// <summary>
        /// Gets the name of the workspace parameter that an atvise address or parameter string names.
        /// </summary>
        /// <param name="parameterName">The atvise address or parameter string.</param>
        /// <returns>The parameter name, trimmed.</returns>
        public static string GetParameterTrimmedName(string parameterName)
        {
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                return parameterName;
            }

            return ParameterInfoDAL.GetParameterNameFromAtviseString(parameterName).Trim();
        }
    }
}
