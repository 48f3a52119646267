/*
 * The loading view the loading service's LoadingViewModel appears through the navigator: a modal page over the main
 * page with the current operation's title and message.
 */
using System.Linq;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Components.Views
{
    public class LoadingView : ContentPage, INavigableView
    {
        public string BindId { get; set; }

        public LoadingView()
        {
            BackgroundColor = (Color)Application.Current.Resources["PagesBackgroundColor"];
            var title = new Label { FontFamily = (string)Application.Current.Resources["RobotoBold"], TextColor = (Color)Application.Current.Resources["AccentColor"] };
            title.SetBinding(Label.TextProperty, $"{nameof(LoadingViewModel.CurrentOperation)}.{nameof(LoadingOperation.Title)}");
            var message = new Label { FontFamily = (string)Application.Current.Resources["Roboto"], TextColor = (Color)Application.Current.Resources["LabelColor2"] };
            message.SetBinding(Label.TextProperty, $"{nameof(LoadingViewModel.CurrentOperation)}.{nameof(LoadingOperation.Message)}");
            Content = new StackLayout { Padding = 20, VerticalOptions = LayoutOptions.Center, Children = { title, message } };
        }

        /// <summary>
        /// Binds the view model and pushes the page, unless it is shown already (on the main thread)
        /// </summary>
        public void Appear(INavigableViewModel viewModel)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                BindingContext = viewModel;
                var navigation = Application.Current.MainPage.Navigation;
                if (!navigation.ModalStack.Contains(this))
                    navigation.PushModalAsync(this, false);
            });
        }

        /// <summary>
        /// Pops the page if it is the top modal page (on the main thread)
        /// </summary>
        public void Disappear()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                if (navigation.ModalStack.LastOrDefault() == this)
                    navigation.PopModalAsync(false);
            });
        }

        /// <summary>
        /// The page stays until the loading ends
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
