/*
 * Alarms page of the AlarmListViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class AlarmListView : InitContentPage
    {
        public AlarmListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The refresh command shows its own loading: the pull ends at once
        /// </summary>
        private void HistoryList_Refreshing(object sender, EventArgs e)
        {
            ((ListView)sender).EndRefresh();
        }
    }
}
