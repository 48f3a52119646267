/*
 * Wraps a text with a selection flag and a read-only flag, each raising change notifications
 * through the base entity.
 */
using ObvaVex.Components.Entities;

namespace ObvaVex.Components.ViewModels
{
    public class SelectableItemViewModel : NotificableEntity
    {
        #region Attributes

        private bool selected;
        private bool readOnly;
        private string text;

        #endregion

        #region Properties

        public bool Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

        public bool ReadOnly
        {
            get => readOnly;
            set => SetProperty(ref readOnly, value);
        }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Assigns through the setters, so the values are stored via SetProperty. ReadOnly is only
        /// a flag here and does not stop Selected from changing.
        /// </summary>
        public SelectableItemViewModel(string text, bool selected = false, bool readOnly = false)
        {
            Text = text;
            Selected = selected;
            ReadOnly = readOnly;
        }

        #endregion
    }
}
