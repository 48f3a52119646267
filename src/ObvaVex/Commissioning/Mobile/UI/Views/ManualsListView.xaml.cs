/*
 * Manuals page of the ManualsListViewModel: a tapped manual is opened by the view model.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ManualsListView : InitContentPage
    {
        public ManualsListView()
        {
            InitializeComponent();
        }

        private void Manual_Tapped(object sender, EventArgs e)
        {
            if ((sender as VisualElement)?.BindingContext is ManualsListViewModel.ManualAdapter manual)
                (BindingContext as ManualsListViewModel)?.ExecuteOpenPDF(manual);
        }
    }
}
