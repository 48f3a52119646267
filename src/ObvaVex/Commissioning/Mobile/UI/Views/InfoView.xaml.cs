/*
 * Page that runs an entry's own action when the entry is selected: ItemSelected takes the sender's
 * binding context and invokes its OnClick delegate.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using System;
using System.CodeDom.Compiler;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoView : InitContentPage
    {
        public InfoView()
        {

            InitializeComponent();

        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void ItemSelected(object sender, EventArgs e)
        {
            // A null sender, a non-visual sender or one bound to anything other than an
            // InfoAdapter yields null, and the tap is ignored.
            var item = (sender as VisualElement)?.BindingContext as ViewModels.InfoViewModel.InfoAdapter;
            if (item != null)
            {
                // OnClick may be null, in which case nothing runs.
                item?.OnClick?.Invoke();
            }
        }

    }
}
