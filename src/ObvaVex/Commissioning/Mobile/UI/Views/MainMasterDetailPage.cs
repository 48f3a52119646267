/*
 * The app's main page: the side menu (MasterPageViewModel's items) and the detail, a navigation stack of the pages
 * the view models open. It is the app's navigator.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class MainMasterDetailPage : MasterDetailPage, IMobileNavigator
    {
        public MainMasterDetailPage()
        {
            var menu = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            menu.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(MasterPageItem.Title));
            menu.SetBinding(ListView.ItemsSourceProperty, nameof(MasterPageViewModel.MasterPageItems));
            menu.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem is MasterPageItem item)
                {
                    menu.SelectedItem = null;
                    IsPresented = false;
                    (menu.BindingContext as MasterPageViewModel)?.SelectedPageItem(item);
                }
            };

            var header = new StackLayout();
            header.Children.Add(new Label { FontAttributes = FontAttributes.Bold });
            ((Label)header.Children[0]).SetBinding(Label.TextProperty, nameof(MasterPageViewModel.Title));
            header.Children.Add(new Label());
            ((Label)header.Children[1]).SetBinding(Label.TextProperty, nameof(MasterPageViewModel.Subtitle));
            header.Children.Add(menu);

            Master = new ContentPage { Title = "Menu", Content = header, BindingContext = IoC.Instance.Resolve<MasterPageViewModel>() };
            Detail = new NavigationPage(new ContentPage());
        }

        public void NavigateTo(object view, bool showModal = false)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var page = (Page)view;
                if (Application.Current.MainPage != this)
                    Application.Current.MainPage = this;

                if (showModal)
                    Detail.Navigation.PushModalAsync(page);
                else if ((page.BindingContext as BaseMobileNavigableViewModel)?.ShowInChildPage == false)
                    Detail = new NavigationPage(page);
                else if (!Detail.Navigation.NavigationStack.Contains(page))
                    Detail.Navigation.PushAsync(page);
                IsPresented = false;
            });
        }

        public void GoBack(bool hideModal = false)
        {
            Device.BeginInvokeOnMainThread(() => GoBackAsync(hideModal));
        }

        public async void GoBackAsync(bool hideModal = false)
        {
            if (hideModal && Detail.Navigation.ModalStack.Count > 0)
                await Detail.Navigation.PopModalAsync();
            else if (Detail.Navigation.NavigationStack.Count > 1)
                await Detail.Navigation.PopAsync();
        }
    }
}
