/*
 * Implements dialogs on the console. Each prompt writes a colored title and message, then reads
 * one line from standard input as the answer. Message boxes list their button captions and match
 * the reply, ignoring case, against a full caption or its initials. Non-modal messages, save
 * dialogs and selection lists throw NotSupportedException. Notifications are only printed and
 * never wait for input.
 */
using System;
using System.Linq;

using ObvaVex.Components.ViewModels;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Implementación de la interfaz IDialogService para aplicaciones de consola.
    /// </summary>
    public class ConsoleDialogService : IDialogService
    {
        #region IDialogService Methods

        public string[] BrowseFile(DialogFileSettings settings)
        {
            WriteMessage(settings.Title, settings.Message);
            // The typed line is returned as the only path, with no check that the file exists.
            return new string[] { Console.ReadLine() };
        }

        public string BrowseFolder(string defaultFolderName = null)
        {
            WriteMessage("BROWSE FOLDER:", "Default: " + defaultFolderName);
            string result = Console.ReadLine();
            // An empty line accepts the default folder.
            if (string.IsNullOrEmpty(result))
                return defaultFolderName;
            return result;
        }

        public void HideNotification()
        {
        }

        public IDialog NonModalShowMessage(DialogMessageSettings settings)
        {
            throw new NotSupportedException();
        }

        public string RequestInput(DialogInputSettings settings)
        {
            WriteMessage(settings.Title, settings.Message);
            // The raw line is returned, untrimmed and unvalidated.
            return Console.ReadLine();
        }

        public int? RequestInteger(DialogInputIntegerSettings settings)
        {
            WriteMessage(settings.Title, settings.Message);
            // Input that is not an integer, including an empty line, gives null.
            if (int.TryParse(Console.ReadLine(), out int result))
                return result;
            return null;
        }

        public string SaveFile(DialogFileSettings settings)
        {
            throw new NotSupportedException();
        }

        public string[] SelectInput(DialogInputSettings settings)
        {
            throw new NotSupportedException();
        }

        public DialogResult ShowMessage(DialogMessageSettings settings)
        {
            WriteMessage(settings.Title, settings.Message, settings.Type);
            // Plain OK produces no options and falls through to waiting for Enter.
            TextMessageOption[] options = GetOptions(settings.Buttons, settings.ButtonsTexts);
            if (options.Length > 0)
            {
                // Captions are joined with slashes. For example, with the captions Save, Discard
                // and Cancel the prompt reads "Save/Discard/Cancel? ".
                Console.Write(string.Join(@"/", options.Select(item => item.Text)) + @"? ");
                string result = Console.ReadLine();
                foreach (TextMessageOption item in options)
                {
                    // Takes the first letter of each word in the caption. For example, "Keep
                    // going" gives "Kg", and because case is ignored "kg" also matches. When two
                    // captions share initials, the earlier option wins.
                    string shortText = string.Join(
                        string.Empty,
                        item.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(word => word[0]));
                    if (result.Equals(item.Text, StringComparison.OrdinalIgnoreCase) ||
                        result.Equals(shortText, StringComparison.OrdinalIgnoreCase))
                        return item.Result;
                }
                // Any unmatched reply falls back to the last option: Cancel for OKCancel and
                // YesNoCancel, No for YesNo, and NoAll for YesNoAll.
                return options[options.Length - 1].Result;
            }
            Console.ReadLine();
            // OK is returned after Enter, whatever was typed.
            return DialogResult.OK;
        }

        public void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000)
        {
            // Only prints and returns at once, without reading input.
            WriteMessage(settings.Title, settings.Message, settings.Type);
        }

        public void ShowNotification(DialogMessageSettings settings)
        {
            WriteMessage(settings.Title, settings.Message, settings.Type);
        }

        #endregion

        #region Helpers

        private TextMessageOption[] GetOptions(DialogButton buttons, params string[] texts)
        {
            // Button sets without a case here, including OK, yield an empty array.
            TextMessageOption[] options = new TextMessageOption[0];
            switch (buttons)
            {
                case DialogButton.OKCancel:
                    options = new TextMessageOption[2];
                    options[0] = new TextMessageOption() { Result = DialogResult.OK, Text = (texts.Length > 0) ? texts[0] : null };
                    options[1] = new TextMessageOption() { Result = DialogResult.Cancel, Text = (texts.Length > 1) ? texts[1] : null };
                    break;
                case DialogButton.YesNo:
                    options = new TextMessageOption[2];
                    options[0] = new TextMessageOption() { Result = DialogResult.Yes, Text = (texts.Length > 0) ? texts[0] : null };
                    options[1] = new TextMessageOption() { Result = DialogResult.No, Text = (texts.Length > 1) ? texts[1] : null };
                    break;
                case DialogButton.YesNoCancel:
                    options = new TextMessageOption[3];
                    options[0] = new TextMessageOption() { Result = DialogResult.Yes, Text = (texts.Length > 0) ? texts[0] : null };
                    options[1] = new TextMessageOption() { Result = DialogResult.No, Text = (texts.Length > 1) ? texts[1] : null };
                    options[2] = new TextMessageOption() { Result = DialogResult.Cancel, Text = (texts.Length > 2) ? texts[2] : null };
                    break;
                case DialogButton.YesNoAll:
                    options = new TextMessageOption[4];
                    options[0] = new TextMessageOption() { Result = DialogResult.Yes, Text = (texts.Length > 0) ? texts[0] : null };
                    options[1] = new TextMessageOption() { Result = DialogResult.YesAll, Text = (texts.Length > 1) ? texts[1] : null };
                    options[2] = new TextMessageOption() { Result = DialogResult.No, Text = (texts.Length > 2) ? texts[2] : null };
                    options[3] = new TextMessageOption() { Result = DialogResult.NoAll, Text = (texts.Length > 3) ? texts[3] : null };
                    break;
            }
            return options;
        }

        private void WriteMessage(string title, string message, DialogMessageType messageType = DialogMessageType.None)
        {
            // Saved so the previous color can be restored after writing.
            ConsoleColor lastColor = Console.ForegroundColor;
            ConsoleColor currentColor = ConsoleColor.Black;
            switch (messageType)
            {
                case DialogMessageType.None:
                case DialogMessageType.Question:
                case DialogMessageType.Exclamation:
                    // Plain, question and exclamation messages all print in white.
                    currentColor = ConsoleColor.White;
                    break;
                case DialogMessageType.Error: currentColor = ConsoleColor.Red; break;
                case DialogMessageType.Warning: currentColor = ConsoleColor.DarkYellow; break;
                case DialogMessageType.Information: currentColor = ConsoleColor.DarkCyan; break;
            }
            Console.ForegroundColor = currentColor;
            // The title is skipped when empty, while the message line is always written.
            if (!string.IsNullOrEmpty(title))
                Console.WriteLine(title);
            Console.WriteLine(message);
            Console.ForegroundColor = lastColor;
        }

        #endregion
    }
}
