/*
 * Writes client values into profile parameters. Each address is trimmed, paired with the value at
 * the same index, looked up in the active profile, and written as text through the workspace's
 * SetParameterValue. One WriteResult per address records error 0 on success or error 1 with a
 * message on failure. Boolean parameters first pass through AtviseValueConverter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class WriteService : IAtviseResponseService
    {
        private readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        public WriteService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
            {
                throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
            }

            this.workspaceDesignerViewModel = workspaceDesignerViewModel;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var writeRequestDAL = new WriteRequestDAL();
            WriteRequest writeRequest = writeRequestDAL.ReadAtviseRequestData(request);

            var writeResponse = new WriteResponse();

            var writeResults = new List<WriteResult>();

            if (writeRequest.address != null)
            {
                for (int i = 0; i < writeRequest.address.Length; i++)
                {
                    var paramName = AtviseUtilities.GetParameterTrimmedName(writeRequest.address[i]);
                    var writeResult = new WriteResult();

                    writeResults.Add(writeResult);

                    try
                    {
                        // Values pair with addresses by position. A null or shorter value array
                        // throws inside the try, so that address gets error 1 and the loop moves
                        // on.
                        var value = writeRequest.value[i];

                        if (workspaceDesignerViewModel.ActiveProfile.TryGetParameter(paramName,
                            out ProfileParameter parameter))
                        {
                            // Only an exact BIT_BOOL kind is converted here, whereas ReadService
                            // tests kinds with MatchWith; every other kind is written as
                            // value.ToString().
                            if (parameter.DataKind == DataKind.BIT_BOOL)
                            {
                                value = AtviseValueConverter.ConvertAtviseBoolValue(value);
                            }

                            workspaceDesignerViewModel.SetParameterValue(parameter,
                                value.ToString());

                            writeResult.error = 0;
                        }
                        else
                        {
                            // An unknown parameter gets error 1 and is left unwritten; the other
                            // addresses are still processed.
                            writeResult.error = 1;
                            writeResult.errorstring = "Unable to write variable value";
                        }
                    }
                    catch
                    {
                        // Any exception, from indexing, conversion or SetParameterValue, gets the
                        // same error code and message as an unknown parameter.
                        writeResult.error = 1;
                        writeResult.errorstring = "Unable to write variable value";
                    }
                }
            }

            writeResponse.result = writeResults.ToArray();

            return writeResponse;
        }
    }
}
