/*
 * Reads the current values of a list of addressed profile parameters. Each address is trimmed,
 * looked up in the active profile and turned into one ReadResult, in request order. Every result
 * is stamped Good, error 0 and the current UTC time. Found parameters return their value, with
 * time kinds formatted as short time text and booleans as bool. Unknown ones return 0. A null
 * address list gives an empty result array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class ReadService : IAtviseResponseService
    {
        private readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        public ReadService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
            {
                throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
            }

            this.workspaceDesignerViewModel = workspaceDesignerViewModel;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var readRequestDal = new ReadRequestDAL();
            ReadRequest readServerRequest = readRequestDal.ReadAtviseRequestData(request);

            var readResponse = new ReadResponse();

            var readResults = new List<ReadResult>();

            if (readServerRequest.address != null)
            {
                foreach (string parameter in readServerRequest.address)
                {
                    string paramName = AtviseUtilities.GetParameterTrimmedName(parameter);
                    var readResult = new ReadResult
                    {
                        status = ReadStatus.Good,
                        error = 0,
                        timestamp = DateTime.UtcNow
                    };

                    readResults.Add(readResult);

                    if (workspaceDesignerViewModel.ActiveProfile.TryGetParameter(paramName,
                        out ProfileParameter targetParameter))
                    {
                        readResult.value = targetParameter.Value;

                        // Time and date-and-time kinds replace the raw Value with DATE formatted
                        // by the short time pattern of DefaultThreadCurrentUICulture, so only the
                        // time part is sent. Example: 14:05 with pattern HH:mm gives "14:05".
                        // Without a ValueUnion the raw Value is kept.
                        if ((targetParameter.DataKind.MatchWith(DataKind.BIT_TIME) ||
                            targetParameter.DataKind.MatchWith(DataKind.BIT_DATE_AND_TIME)) &&
                            targetParameter.ValueUnion.HasValue)
                        {
                            readResult.value =
                                targetParameter.ValueUnion.Value.DATE.ToString(CultureInfo
                                    .DefaultThreadCurrentUICulture.DateTimeFormat.ShortTimePattern);
                        }

                        // Booleans are sent as a bool taken from ValueUnion rather than as the
                        // Value text.
                        if (targetParameter.DataKind.MatchWith(DataKind.BIT_BOOL) &&
                            targetParameter.ValueUnion.HasValue)
                        {
                            readResult.value = targetParameter.ValueUnion.Value.BOOL;
                        }

                        // Description is set only when non-empty; otherwise the field keeps its
                        // default.
                        if (!String.IsNullOrEmpty(targetParameter.Description) &&
                            targetParameter.Description != null)
                        {
                            readResult.description = targetParameter.Description;
                        }
                    }
                    else
                    {
                        // An unknown address still reports Good and error 0; value 0 is the only
                        // sign it was not found.
                        readResult.value = 0;
                    }
                }
            }

            readResponse.result = readResults.ToArray();

            return readResponse;
        }
    }
}
