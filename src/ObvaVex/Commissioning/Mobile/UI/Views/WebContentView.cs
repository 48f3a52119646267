/*
 * Page of web content: a CustomWebView showing the view model's URL (the in-app web server's page or a file).
 */
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Mobile.UI.Services
{
    public class WebContentView : InitContentPage
    {
        private readonly CustomWebView webView = new CustomWebView();

        public bool AllowZoom
        {
            get => webView.AllowZoom;
            set => webView.AllowZoom = value;
        }

        public WebContentView()
        {
            webView.SetBinding(CustomWebView.UriProperty, nameof(WebContentViewModel.WebContentUrl));
            webView.SetBinding(CustomWebView.IsDebuggableProperty, nameof(WebContentViewModel.IsDebuggable));
            webView.PageContentLoaded += (sender, e) => (BindingContext as WebContentViewModel)?.HideLoading();
            webView.Error += (sender, e) => (BindingContext as WebContentViewModel)?.OnError();
            Content = webView;
        }

        public override void Appear(INavigableViewModel viewModel)
        {
            if (viewModel is WebContentViewModel webContent)
            {
                webView.Domain = webContent.Domain;
                webView.Cookies = webContent.Cookies;
                webContent.ShowLoading();
            }
            base.Appear(viewModel);
        }
    }
}
