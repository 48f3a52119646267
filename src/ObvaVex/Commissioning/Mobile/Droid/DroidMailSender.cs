/*
 * Opens an email draft in another app through a send-multiple intent with recipients, subject,
 * body and optional attachments; the user sends it from there. Attachments are shared through the
 * app's FileProvider authority, and if no mail app is installed nothing happens.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Webkit;
using AndroidX.Core.Content;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using Plugin.CurrentActivity;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidMailSender : IMailSender
    {
        public void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachmentPaths = null)
        {
            // create the email intent
            Intent emailIntent = new Intent(Intent.ActionSendMultiple);
            // The MIME type follows the html flag so receiving apps treat the body as HTML or
            // plain text.
            emailIntent.SetType(html ? "text/html" : "text/plain");
            emailIntent.PutExtra(Intent.ExtraEmail, to);
            emailIntent.PutExtra(Intent.ExtraCc, cc);
            emailIntent.PutExtra(Intent.ExtraBcc, bcc);
            emailIntent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
            if (html)
            {
                // HTML bodies are converted to styled text, with paragraphs separated by line
                // breaks.
                emailIntent.PutExtra(Android.Content.Intent.ExtraText, (Java.Lang.ICharSequence)Html.FromHtml(body, FromHtmlOptions.SeparatorLineBreakParagraph));
            }
            else
            {
                emailIntent.PutExtra(Android.Content.Intent.ExtraText, body ?? string.Empty);
            }

            if (attachmentPaths != null)
            {
                var uris = new List<IParcelable>();
                foreach (var path in attachmentPaths)
                {
                    try
                    {
                        var file = new Java.IO.File(path);
                        // Readable for everyone, not only the owner (the second argument is
                        // false).
                        file.SetReadable(true, false);
                        uris.Add(FileProvider.GetUriForFile(CrossCurrentActivity.Current.Activity, (CrossCurrentActivity.Current.Activity).ApplicationContext.PackageName + ".provider", file));
                    }
                    catch { }
                }
                // The stream list is attached even when every path failed, in which case it is
                // empty.
                emailIntent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            }
            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(emailIntent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }
    }
}
