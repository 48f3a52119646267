/*
 * Bindable option row whose DisplayValue follows Value and is masked with asterisks when HideValue
 * is set. OnClick is an optional callback supplied by the owner.
 */
using ObvaVex.Components.Entities;
using System;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public class OptionAdapter :NotificableEntity
    {
        #region Private Properties

        private string value;

        #endregion

        #region Public Properties

        public string Key { get; set; }
        public string Name { get; }
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                SetProperty(ref this.value, value);
                // DisplayValue is computed from Value, so a change to it must be announced
                // whenever Value is set.
                OnPropertyChanged("DisplayValue");
            }
        }

        public string DisplayValue
        {
            get
            {
                // A null or empty value shows a single space. Otherwise, a hidden value of length
                // 4 shows as "****".
                if((Value?.Length ?? 0) == 0)
                {
                    return " ";
                }

                return !HideValue ? Value : new string('*', Value?.Length ?? 0);
            }
        }

        public bool HideValue { get; }

        public Action<OptionAdapter> OnClick { get; }

        #endregion

        #region Contructors

        public OptionAdapter(string key, string name, string value, Action<OptionAdapter> onClick = null, bool hideValue = false)
        {
            Key = key;
            Name = name;
            // Writes the field directly, so construction raises no PropertyChanged.
            this.value = value;
            OnClick = onClick;
            HideValue = hideValue;
        }
        #endregion
    }
}
