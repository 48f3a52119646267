/*
 * Hosts a XAML-defined view whose option list selection runs the chosen OptionAdapter's OnClick
 * through TaskUtils.DoAction, using a flag so a selection arriving while one is still running is
 * ignored.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Commissioning Remote Plants
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemotePlantsView : ContentView
    {
        /// <summary>
        /// Create Commissioning Remote Plants View
        /// </summary>
        public RemotePlantsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set while an OnClick runs, so that a second selection in that time does nothing; the
        /// finally block clears it even if OnClick throws.
        /// </summary>
        private bool isPerformingAction = false;
        private void OptionListView_ItemSelected(object sender, EventArgs e)
        {
            // The option is taken from the sender's BindingContext, not the event args, so a
            // sender that is not a VisualElement or holds another context type returns early.
            var value = (sender as VisualElement)?.BindingContext;
            if (!(value is OptionAdapter adapter))
                return;

            TaskUtils.DoAction(() =>
            {
                if (!isPerformingAction)
                {
                    isPerformingAction = true;
                    try
                    {
                        adapter?.OnClick?.Invoke(adapter);
                    }
                    finally
                    {
                        isPerformingAction = false;
                    }
                }
            }, "OptionListView_ItemSelected");
        }
    }
}
