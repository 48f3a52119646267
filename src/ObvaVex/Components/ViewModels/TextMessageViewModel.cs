/*
 * Drives a message box. Type picks the icon shown through Image. Buttons expands into a list of
 * TextMessageOption entries that the view renders as buttons. Each option carries the DialogResult
 * it returns and derives its caption, default and cancel roles and enabled state from that result.
 * SetButtons accepts custom captions in button order, and any missing caption falls back to a
 * localized string.
 */
using System.Collections.Generic;

using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    public class TextMessageViewModel : BaseDialogViewModel
    {
        #region Attributes

        private DialogButton buttons;
        private DialogMessageType type;
        /// <summary>
        /// Starts true, so the close button is shown unless it is turned off.
        /// </summary>
        bool hasCloseButton = true;

        #endregion

        #region Properties

        public DialogButton Buttons
        {
            get => buttons;
            // Setting the property passes no custom texts, so every button gets its localized
            // caption.
            set => SetButtons(value);
        }

        public DialogMessageType Type
        {
            get => type;
            set
            {
                if (SetProperty(ref type, value))
                    UpdateImage(type);
            }
        }

        public IList<TextMessageOption> Options
        {
            get => options;
            set => SetProperty(ref options, value);
        }
        private IList<TextMessageOption> options;

        public bool HasCloseButton
        {
            get => hasCloseButton;
            set => SetProperty(ref hasCloseButton, value);
        }

        #endregion

        #region Constructors

        public TextMessageViewModel()
        {
        }

        #endregion

        #region Publics

        public void SetButtons(DialogButton buttons, params string[] texts)
        {
            // Always four slots, so the list has the same length for every button set. Slots a set
            // does not fill keep their default Result and a null Text.
            List<TextMessageOption> options = new List<TextMessageOption>() { new TextMessageOption(), new TextMessageOption(), new TextMessageOption(), new TextMessageOption() };
            switch (buttons)
            {
                case DialogButton.OK:
                    options[0].Result = DialogResult.OK;
                    // Texts are matched to slots by position. For example, OKCancel with the
                    // single text "Apply" gives OK the caption "Apply", and Cancel keeps its
                    // localized caption.
                    options[0].Text = (texts.Length > 0) ? texts[0] : null;
                    break;
                case DialogButton.OKCancel:
                    options[0].Result = DialogResult.OK;
                    options[0].Text = (texts.Length > 0) ? texts[0] : null;
                    options[1].Result = DialogResult.Cancel;
                    options[1].Text = (texts.Length > 1) ? texts[1] : null;
                    break;
                case DialogButton.YesNo:
                    options[0].Result = DialogResult.Yes;
                    options[0].Text = (texts.Length > 0) ? texts[0] : null;
                    options[1].Result = DialogResult.No;
                    options[1].Text = (texts.Length > 1) ? texts[1] : null;
                    break;
                case DialogButton.YesNoCancel:
                    options[0].Result = DialogResult.Yes;
                    options[0].Text = (texts.Length > 0) ? texts[0] : null;
                    options[1].Result = DialogResult.No;
                    options[1].Text = (texts.Length > 1) ? texts[1] : null;
                    options[2].Result = DialogResult.Cancel;
                    options[2].Text = (texts.Length > 2) ? texts[2] : null;
                    break;
                // The order is Yes, YesAll, No, NoAll, so custom texts must be passed in that
                // order.
                case DialogButton.YesNoAll:
                    options[0].Result = DialogResult.Yes;
                    options[0].Text = (texts.Length > 0) ? texts[0] : null;
                    options[1].Result = DialogResult.YesAll;
                    options[1].Text = (texts.Length > 1) ? texts[1] : null;
                    options[2].Result = DialogResult.No;
                    options[2].Text = (texts.Length > 2) ? texts[2] : null;
                    options[3].Result = DialogResult.NoAll;
                    options[3].Text = (texts.Length > 3) ? texts[3] : null;
                    break;
            }
            // The field is written directly because the property setter calls back into this
            // method. The change notification is raised by hand before Options is replaced.
            this.buttons = buttons;
            OnPropertyChanged("Buttons");
            Options = options;
        }

        #endregion

        #region Helpers

        private void UpdateImage(DialogMessageType type)
        {
            string image = null;
            switch (type)
            {
                case DialogMessageType.Information: image = @"32x32/Info.png"; break;
                case DialogMessageType.Error: image = @"32x32/Error.png"; break;
                case DialogMessageType.Exclamation: image = @"32x32/Exclamation.png"; break;
                case DialogMessageType.Question: image = @"32x32/Question.png"; break;
                case DialogMessageType.Warning: image = @"32x32/Warning.png"; break;
            }
            // Any type without a case here leaves Image set to null.
            Image = image;
        }

        #endregion
    }
    /// <summary>
    /// One button of the message box, described by the result it returns.
    /// </summary>
    public class TextMessageOption
    {
        #region Attributes

        private string text;

        #endregion

        #region Properties

        public bool IsCancel
        {
            // No counts as cancel too, so in YesNoCancel both No and Cancel carry the cancel role.
            get => (Result == DialogResult.Cancel || Result == DialogResult.No);
        }

        public bool IsDefault
        {
            get => (Result == DialogResult.OK || Result == DialogResult.Yes);
        }

        public bool IsEnabled
        {
            // An option whose Result is None is disabled.
            get => (Result != DialogResult.None);
        }

        public string Text
        {
            get
            {
                // An explicit caption wins, even an empty string. Only null falls back to the
                // localized caption.
                if (text != null)
                    return text;
                switch (Result)
                {
                    case DialogResult.OK: return ComponentsStrings.Ok;
                    case DialogResult.Cancel: return ComponentsStrings.Cancel;
                    case DialogResult.Yes: return ComponentsStrings.Yes;
                    case DialogResult.YesAll: return ComponentsStrings.YesAll;
                    case DialogResult.No: return ComponentsStrings.No;
                    case DialogResult.NoAll: return ComponentsStrings.NoAll;
                }
                // Results without a localized caption, such as None, show an empty string.
                return string.Empty;
            }
            set => text = value;
        }

        public DialogResult Result { get; set; }

        #endregion
    }
}
