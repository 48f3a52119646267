/*
 * Popup that asks how to export: the file name and the period when the request asks for them, and the export type.
 */
using System.Linq;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class ExportPopup : BasePopup
    {
        public ExportPopup(ExportDialogViewModel viewModel) : base(viewModel)
        {
            if (viewModel.ShowEditName)
            {
                AddLabel(nameof(viewModel.NameLabelText));
                AddEntry(nameof(viewModel.Name));
            }
            if (viewModel.ShowPeriod)
            {
                AddLabel(nameof(viewModel.FromLabelText));
                AddDatePicker(nameof(viewModel.Start));
                AddLabel(nameof(viewModel.ToLabelText));
                AddDatePicker(nameof(viewModel.End));
            }
            foreach (var element in viewModel.Elements)
            {
                var radio = new RadioButton { BindingContext = element, Content = element.Title };
                radio.SetBinding(RadioButton.IsCheckedProperty, nameof(element.Selected), BindingMode.TwoWay);
                Body.Children.Add(radio);
            }
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                viewModel.Result = (viewModel.Name, viewModel.Elements.First(element => element.Selected).Type, (viewModel.Start, viewModel.End));
                Close(viewModel.ManualResetEvent);
            });
            AddButton(nameof(viewModel.NegativeButtonText), nameof(viewModel.IsNegativeButtonVisible), () =>
            {
                viewModel.Result = null;
                Close(viewModel.ManualResetEvent);
            });
        }

        private void AddDatePicker(string datePath)
        {
            var picker = new DatePicker();
            picker.SetBinding(DatePicker.MinimumDateProperty, nameof(ExportDialogViewModel.MinDate));
            picker.SetBinding(DatePicker.MaximumDateProperty, nameof(ExportDialogViewModel.MaxDate));
            picker.SetBinding(DatePicker.DateProperty, datePath, BindingMode.TwoWay);
            Body.Children.Add(picker);
        }
    }
}
