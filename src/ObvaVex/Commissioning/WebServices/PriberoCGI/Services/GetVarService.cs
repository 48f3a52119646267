/*
 * Answers getvar.csv by looking up parameters of the active profile and writing one CSV row per
 * match. With zero content length and no query string it lists every parameter. Otherwise it reads
 * name=, id= and all= pairs from a POST body or a GET query and adds rows in request order. Rows
 * can repeat, since several pairs may hit the same parameter and all=1 adds the full list each
 * time it appears. Unmatched names or ids add nothing.
 */
using CsvHelper.Configuration;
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
    public class GetVarService : IPriberoCGIResponseService
    {
        /// <summary>
        /// Supplies the active profile whose parameters are listed and searched on each request.
        /// </summary>
        private readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        private const string VALUE_SEPARATOR = "=";

        private const string NAME = "name";
        private const string ID = "id";
        private const string ALL = "all";

        public GetVarService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
            {
                throw new ArgumentNullException("workspaceDesignerViewModel");
            }
            this.workspaceDesignerViewModel = workspaceDesignerViewModel;
        }

        public void ComposePriberoCGIResponse(HttpListenerContext context)
        {
            DataModels.Response.GetVarResponse response = new DataModels.Response.GetVarResponse();
            List<DataModels.Response.GetVarResult> results = new List<DataModels.Response.GetVarResult>();

            // Only a request with zero content length and an empty query string takes this branch;
            // any query pair or body goes to the parsing branch.
            if (context.Request.ContentLength64 == 0 && context.Request.QueryString.Count == 0)
            {
                foreach (Parameter param in workspaceDesignerViewModel.ActiveProfile.Parameters)
                {
                    results.Add(new DataModels.Response.GetVarResult(param));
                }
            }
            else
            {
                string requestQueryParams = string.Empty;

                if (context.Request.HttpMethod == "POST")
                {
                    // The body is read whole as name=value pairs joined by '&', decoded with
                    // Encoding.Default.
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.Default))
                    {
                        requestQueryParams = reader.ReadToEnd();
                    }
                }

                if (context.Request.HttpMethod == "GET")
                {
                    // Split('?').Last() keeps the text after the last '?', e.g.
                    // /getvar.csv?name=Speed&id=12 gives name=Speed&id=12; other methods leave the
                    // string empty.
                    requestQueryParams = context.Request.RawUrl.Split('?').Last();
                }

                string[] queryParams = requestQueryParams.Split('&');

                foreach (string queryParam in queryParams)
                {
                    ProfileParameter parameter = null;
                    // Pairs without '=' are skipped, which also covers the single empty string an
                    // empty input splits into.
                    if (queryParam.IndexOf(VALUE_SEPARATOR) < 0)
                    {
                        continue;
                    }
                    // The key is not URL-decoded and is compared case-sensitively, so Name=x or
                    // any unknown key matches no case and adds nothing.
                    switch (queryParam.Substring(0, queryParam.IndexOf(VALUE_SEPARATOR)))
                    {
                        case NAME:
                            {
                                // Only the value is URL-decoded before the name lookup; a failed
                                // lookup adds no row.
                                string paramName = WebUtility.UrlDecode(queryParam.Substring(queryParam.IndexOf(VALUE_SEPARATOR) + 1));
                                workspaceDesignerViewModel.ActiveProfile.TryGetParameter(paramName, out parameter);
                                break;
                            }
                        case ID:
                            {
                                int id = -1;
                                // The numeric id is compared with the name-derived id of each
                                // parameter and the first match wins; a non-numeric id is ignored.
                                if (int.TryParse(queryParam.Substring(queryParam.IndexOf(VALUE_SEPARATOR) + 1), out id))
                                {
                                    parameter = workspaceDesignerViewModel.ActiveProfile.Parameters.Where(param => PriberoCGIUtilities.GetParameterGeneratedId(param) == id).FirstOrDefault();
                                }
                                break;
                            }
                        case ALL:
                            {
                                int getAll = -1;
                                if (int.TryParse(queryParam.Substring(queryParam.IndexOf(VALUE_SEPARATOR) + 1), out getAll))
                                {
                                    // Only all=1 adds rows, and it adds them directly; all=0 or
                                    // all=x add nothing.
                                    if (getAll == 1)
                                    {
                                        foreach (Parameter param in workspaceDesignerViewModel.ActiveProfile.Parameters)
                                        {
                                            results.Add(new DataModels.Response.GetVarResult(param));
                                        }
                                    }
                                }
                                break;
                            }

                    }

                    // parameter is reset to null for every pair, so only a name or id hit from
                    // this pair adds a row here.
                    if (parameter != null)
                    {
                        results.Add(new DataModels.Response.GetVarResult(parameter));
                    }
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
