using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages navigation to requests from Atvise screen.
    /// </summary>
    public abstract class BaseNavigateToService : IAtviseResponseService
    {
        protected abstract INavigableViewModel CreateRequestedViewModel(NavigateToRequest navigateToRequest);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var navigateToDAL = new NavigateToDAL();
            NavigateToRequest navigateToRequest = navigateToDAL.ReadAtviseRequestData(request);

            var navigateToResponse = new NavigateToResponse
            {
                result = NavigateToResponseResult.notShown
            };

            INavigableViewModel viewModel = CreateRequestedViewModel(navigateToRequest);
            if (viewModel != null)
            {
                viewModel.Appear();
                navigateToResponse.result = NavigateToResponseResult.shown;
            }

            return navigateToResponse;
        }
    }
}
