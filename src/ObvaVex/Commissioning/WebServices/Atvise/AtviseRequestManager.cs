using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Contracts;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Text;

namespace ObvaVex.Commissioning.WebServices.Atvise
{
    /// <summary>
    /// Request manager of the atvise webMI requests: the request name follows the
    /// <see cref="Constants.BASE_URL_SEPARATOR"/> of the url (e.g. "/webMI/?read"), the body is
    /// read by the service of that name and its response is written as JSON.
    /// </summary>
    public class AtviseRequestManager : DisposableEntity, IRequestManager
    {
        public bool ManageRequest(HttpListenerContext context)
        {
            IAtviseResponseService atviseResponseService = GetAtviseResponseService(GetAtviseWebMiRequest(context.Request));
            if (atviseResponseService == null)
            {
                return false;
            }

            object response = atviseResponseService.ComposeAtviseResponse(context.Request);

            byte[] buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
            context.Response.ContentType = Constants.JSON_CONTENT_TYPE;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentLength64 = buffer.Length;
            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
            return true;
        }

        private static AtviseWebMiRequest GetAtviseWebMiRequest(HttpListenerRequest request)
        {
            string rawUrl = request.RawUrl ?? string.Empty;
            int separatorIndex = rawUrl.IndexOf(Constants.BASE_URL_SEPARATOR);
            if (separatorIndex < 0)
            {
                return AtviseWebMiRequest.Null;
            }

            string requestName = rawUrl.Substring(separatorIndex + 1).Split(Constants.BODY_SEPARATOR)[0];
            if (!Enum.IsDefined(typeof(AtviseWebMiRequest), requestName))
            {
                return AtviseWebMiRequest.Null;
            }

            return (AtviseWebMiRequest)Enum.Parse(typeof(AtviseWebMiRequest), requestName);
        }

        private static IAtviseResponseService GetAtviseResponseService(AtviseWebMiRequest atviseWebMiRequest)
        {
            switch (atviseWebMiRequest)
            {
                case AtviseWebMiRequest.info:
                    return IoC.Instance.Resolve<InformationService>();
                case AtviseWebMiRequest.read:
                    return IoC.Instance.Resolve<ReadService>();
                case AtviseWebMiRequest.write:
                    return IoC.Instance.Resolve<WriteService>();
                case AtviseWebMiRequest.subscribedata:
                    return IoC.Instance.Resolve<SubscribedataService>();
                case AtviseWebMiRequest.invokecommand:
                    return IoC.Instance.Resolve<BaseInvokeCommandService>();
                case AtviseWebMiRequest.navigateto:
                    return IoC.Instance.Resolve<BaseNavigateToService>();
                case AtviseWebMiRequest.paraminfo:
                    return IoC.Instance.Resolve<ParameterInfoService>();
                case AtviseWebMiRequest.editparam:
                    return IoC.Instance.Resolve<BaseEditParameterService>();
                case AtviseWebMiRequest.editmultistateparam:
                    return IoC.Instance.Resolve<BaseEditMultistateParameterService>();
                case AtviseWebMiRequest.opendisplay:
                    return IoC.Instance.Resolve<OpenDisplayService>();
                case AtviseWebMiRequest.getalarms:
                    return IoC.Instance.Resolve<GetAlarmsService>();
                case AtviseWebMiRequest.getlastnfcstatus:
                    return IoC.Instance.Resolve<GetLastCommunicationStatusService>();
                case AtviseWebMiRequest.getdeviceinfo:
                    return IoC.Instance.Resolve<BaseDeviceInfoService>();
                case AtviseWebMiRequest.getserverinfo:
                    return IoC.Instance.Resolve<GetServerInfoService>();
                case AtviseWebMiRequest.opendocument:
                    return IoC.Instance.Resolve<BaseOpenDocumentService>();
                case AtviseWebMiRequest.getenumdescription:
                    return IoC.Instance.Resolve<GetEnumDescriptionService>();
                case AtviseWebMiRequest.setappconfig:
                    return IoC.Instance.Resolve<BaseSetAppConfigService>();
                case AtviseWebMiRequest.getconnectionchannel:
                    return IoC.Instance.Resolve<BaseGetConnectionChannelService>();
                case AtviseWebMiRequest.setenvvar:
                    return IoC.Instance.Resolve<SetVarService>();
                case AtviseWebMiRequest.getenvvar:
                    return IoC.Instance.Resolve<GetVarService>();
                case AtviseWebMiRequest.exportdeviceinfo:
                    return IoC.Instance.Resolve<BaseExportDeviceInfoService>();
                default:
                    return null;
            }
        }
    }
}
