using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IMailSender
    {
        /// <summary>
        /// Prepare email and share it
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="html"></param>
        /// <param name="to"></param>
        /// <param name="cc"></param>
        /// <param name="bcc"></param>
        /// <param name="attachments"></param>
        void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null);
    }
}
