/*
 * Preset editor page: follows the visible parameters while it is shown (EditLogFilterViewModel.OnAppear/OnDisappear).
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class EditLogFilterView : InitContentPage
    {
        public EditLogFilterView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as EditLogFilterViewModel)?.OnAppear();
        }

        protected override void OnDisappearing()
        {
            (BindingContext as EditLogFilterViewModel)?.OnDisappear();
            base.OnDisappearing();
        }
    }
}
