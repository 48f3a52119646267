using System;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// View model used to change a password: it asks the old password and the new one.
    /// </summary>
    public class ChangePasswordViewModel : BaseDialogViewModel
    {
        #region Attributes

        /// <summary>
        /// Receives the old and the new password and returns an error text, or null or empty to accept them.
        /// </summary>
        private readonly Func<string, string, string> validate;

        private bool disableOldPassword;
        private string oldPassword;
        private string newPassword;
        private string errorInfo;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets if the old password cannot be typed (there is no old password).
        /// </summary>
        public bool DisableOldPassword
        {
            get => disableOldPassword;
            set => SetProperty(ref disableOldPassword, value);
        }

        /// <summary>
        /// Gets or sets the old password.
        /// </summary>
        public string OldPassword
        {
            get => oldPassword;
            set
            {
                if (SetProperty(ref oldPassword, value))
                {
                    ErrorInfo = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the new password; empty to remove the password.
        /// </summary>
        public string NewPassword
        {
            get => newPassword;
            set
            {
                if (SetProperty(ref newPassword, value))
                {
                    ErrorInfo = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the error that keeps the dialog open.
        /// </summary>
        public string ErrorInfo
        {
            get => errorInfo;
            set => SetProperty(ref errorInfo, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordViewModel"/> class.
        /// </summary>
        /// <param name="validate">Checks the old and the new password before accepting them.</param>
        public ChangePasswordViewModel(Func<string, string, string> validate = null)
        {
            this.validate = validate;
            Title = ComponentsStrings.ChangePassword;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Checks the passwords when the dialog is accepted; an error keeps the dialog open.
        /// </summary>
        protected override void SetResult(DialogResult result)
        {
            if (validate != null && result == DialogResult.OK)
            {
                ErrorInfo = validate(OldPassword, NewPassword);
            }
            else
            {
                ErrorInfo = null;
            }

            if (string.IsNullOrEmpty(ErrorInfo))
            {
                base.SetResult(result);
            }
        }

        #endregion
    }
}
