  #region Using Directive

using ObvaVex.Components.Utils;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Services;

#endregion

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// ViewModel for PasswordManagerViewModel
    /// </summary>
    public abstract class PasswordManagerViewModel : BaseMobileNavigableViewModel
    {
        #region Constants

        /// <summary>
        /// The number of characters in password
        /// </summary>
        public const int PSW_LENGHT = 4;
        #endregion

        #region Public abstract properties

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public abstract string Password { get; set; }
        /// <summary>
        /// Gets the length of the password.
        /// </summary>
        /// <value>The length of the password.</value>
        public int PasswordLenght
        {
            get
            {
                return PSW_LENGHT;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// check if the password entered has the correct length
        /// </summary>
        /// <param name="passwordToValidate"></param>
        /// <returns></returns>
        protected bool ValidLenghtPassword(string passwordToValidate)
        {
            return (passwordToValidate != null && passwordToValidate.Length == PasswordLenght);
        }

        /// <summary>
        /// check if the password has the correct length
        /// </summary>
        /// <param name="passwordToValidate"></param>
        /// <returns></returns>
        protected string LenghtPasswordValidation(string passwordToValidate)
        {
            if (!ValidLenghtPassword(passwordToValidate))
            {
                return string.Format(ApplicaStrings.PasswordMustBeOfNCharacters, PasswordLenght);
            }
            return string.Empty;
        }
        
        #endregion
    }
}
