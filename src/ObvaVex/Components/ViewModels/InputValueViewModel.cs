/*
 * Prompts for a single text value and can check it before accepting OK. Request opens the dialog.
 * When the user confirms, SetResult runs the validator, and a non-empty message goes into
 * ErrorInfo and holds the result back. Editing Value clears that message, so the next attempt
 * starts clean.
 */
using System;

using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Components.ViewModels
{
    public class InputValueViewModel : BaseDialogViewModel
    {
        #region Attributes

        /// <summary>
        /// Optional. It receives the untrimmed Value and returns an error text, or null or empty to
        /// accept the value.
        /// </summary>
        private Func<string, string> validate;

        #endregion

        #region Properties

        public string ErrorInfo
        {
            get => errorInfo;
            set => SetProperty(ref errorInfo, value);
        }
        private string errorInfo;

        public bool Hidden
        {
            get => hidden;
            set => SetProperty(ref hidden, value);
        }
        private bool hidden;

        public int MaxLength
        {
            get => maxLength;
            set => SetProperty(ref maxLength, value);
        }
        private int maxLength;

        public string Value
        {
            get => value;
            set
            {
                // ErrorInfo is cleared only when the text really changes, not when the same value
                // is assigned again.
                if (SetProperty(ref this.value, value))
                    ErrorInfo = null;
            }
        }
        private string value;

        #endregion

        #region Constructors

        public InputValueViewModel(Func<string, string> validate = null)
        {
            this.validate = validate;
        }

        #endregion

        #region Publics

        public string Request()
        {
            // Any outcome other than OK, such as Cancel, yields null rather than the typed text.
            if (AppearDialog() != DialogResult.OK)
                return null;
            return Value?.Trim();
        }

        #endregion

        #region Overrides

        protected override void SetResult(DialogResult result)
        {
            // Cancel and the other results skip validation, so invalid input never blocks closing
            // that way.
            if (validate != null && result == DialogResult.OK)
                ErrorInfo = validate(Value);
            else
                ErrorInfo = null;
            // A non-empty error stops the result from reaching the base class. For example, if the
            // validator returns "Required" for an empty field, OK is not taken.
            if (string.IsNullOrEmpty(ErrorInfo))
                base.SetResult(result);
        }

        #endregion
    }
}
