/*
 * Code-behind for a page built from compiled XAML. The constructor only creates the markup's
 * elements, and OnAppearing just defers to the InitContentPage base, so this class adds no logic
 * of its own.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Mobile.UI.Services;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForceAppUpdateView : InitContentPage
    {


        public ForceAppUpdateView()
        {
            // Creates the elements declared in the markup; nothing named there exists before this
            // call.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }
}
