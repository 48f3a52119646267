using System.Collections.Generic;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// View model used to pick one value of a list.
    /// </summary>
    public class InputComboViewModel : BaseDialogViewModel
    {
        #region Attributes

        private IList<string> values;
        private string selectedValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the values to choose from.
        /// </summary>
        public IList<string> Values
        {
            get => values;
            set => SetProperty(ref values, value);
        }

        /// <summary>
        /// Gets or sets the chosen value.
        /// </summary>
        public string SelectedValue
        {
            get => selectedValue;
            set => SetProperty(ref selectedValue, value);
        }

        #endregion
    }
}
