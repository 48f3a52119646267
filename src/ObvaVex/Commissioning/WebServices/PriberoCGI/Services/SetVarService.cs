/*
 * Answers setvar.csv by reading name=value pairs from a POST body or GET query, writing each value
 * into the matching parameter of the active profile, and replying with one CSV row per matched
 * parameter. Each key is tried first as a parameter name, then as a numeric id derived from the
 * name. A value that leaves a validation error on the parameter is rolled back and reported as
 * Error. Read-only parameters are left unchanged and reported as ReadOnly, and keys matching no
 * parameter produce no row.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.Services
{
    public class SetVarService : IPriberoCGIResponseService
    {
        /// <summary>
        /// Supplies the active profile whose parameters are looked up and written.
        /// </summary>
        private readonly WorkspaceDesignerViewModel workspaceDesigner;
        private const string ERROR = "Error";
        private const string VALUE_SEPARATOR = "=";


        public SetVarService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
            {
                throw new ArgumentNullException("workspaceDesignerViewModel");
            }
            workspaceDesigner = workspaceDesignerViewModel;
        }

        public void ComposePriberoCGIResponse(HttpListenerContext context)
        {
            DataModels.Response.SetVarResponse response = new DataModels.Response.SetVarResponse();
            List<DataModels.Response.SetVarResult> results = new List<DataModels.Response.SetVarResult>();

            string requestQueryParams = string.Empty;

            if (context.Request.HttpMethod == "POST")
            {
                // The body is decoded as UTF-8 before being split into pairs.
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    requestQueryParams = reader.ReadToEnd();
                }
            }

            if (context.Request.HttpMethod == "GET")
            {
                // GET uses the raw query after the last '?'; other methods leave the string empty,
                // which yields no rows.
                requestQueryParams = context.Request.RawUrl.Split('?').Last();
            }

            string[] queryParams = requestQueryParams.Split('&');

            foreach (string queryParam in queryParams)
            {
                DataModels.Response.SetVarResult result;
                // Pairs without '=' are skipped, including the single empty string an empty input
                // splits into.
                if (queryParam.IndexOf(VALUE_SEPARATOR) < 0)
                {
                    continue;
                }
                // Both value and key are URL-decoded, so a space can be sent as %20 or +.
                string queryParamNewValue = WebUtility.UrlDecode(queryParam.Substring(queryParam.IndexOf(VALUE_SEPARATOR) + 1));
                string queryParamName = WebUtility.UrlDecode(queryParam.Substring(0, queryParam.IndexOf(VALUE_SEPARATOR)));

                ProfileParameter parameter;
                // When the name lookup fails the key is tried as an id, e.g. key 12345 matches the
                // first parameter whose name-derived id is 12345.
                if (!workspaceDesigner.ActiveProfile.TryGetParameter(queryParamName, out parameter))
                {
                    int id = -1;
                    if (int.TryParse(queryParamName, out id))
                    {
                        parameter = workspaceDesigner.ActiveProfile.Parameters.Where(param => PriberoCGIUtilities.GetParameterGeneratedId(param) == id).FirstOrDefault();
                    }
                }

                if (parameter != null)
                {
                    // 1 means the value was accepted or not written at all; 0 marks a rejected
                    // value.
                    int status = 1;
                    if (!parameter.ReadOnly)
                    {
                        string oldParamValue = parameter.Value;
                        // The new value is assigned first because the validation error for Value
                        // is read from the parameter after it holds that value; a non-empty error
                        // restores the previous value.
                        parameter.Value = queryParamNewValue;
                        if (!string.IsNullOrWhiteSpace(parameter.GetPropertyError("Value")))
                        {
                            parameter.Value = oldParamValue;
                            status = 0;
                        }
                    }

                    // The row is built after any rollback, so val shows the value the parameter
                    // holds now.
                    result = new SetVarResult(parameter);
                    if (status == 0)
                    {
                        // Error replaces the OK set by the constructor; read-only parameters keep
                        // ReadOnly because their status stays 1.
                        result.status = ERROR;
                    }
                    results.Add(result);
                }
            }

            response.result = results;

            context.Response.ContentType = "text/csv";
            context.Response.ContentEncoding = Encoding.UTF8;
            // Rows are written straight to the response stream by the ToCsv extension with a null
            // configuration argument, after the headers have been set.
            response.result.ToCsv(context.Response.OutputStream, null);
        }
    }
}
