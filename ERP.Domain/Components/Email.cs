/*
 * Carries a mail's recipients, subject, body and attachments to MailSender, which reads them to
 * build the message.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace ERP.Domain.Components
{
    /// <summary>A mail to send with <see cref="MailSender"/>.</summary>
    public class Email
    {
        public Email() {
        }

        /// <summary>
        /// Null lists become empty ones, so MailSender can enumerate Recipients and Attachments
        /// without a null check.
        /// </summary>
        public Email(List<string> recipients, string subject, string body, List<Attachment> attachments) {
            Recipients = recipients ?? new List<string>();
            Subject = subject;
            Body = body;
            Attachments = attachments ?? new List<Attachment>();
        }

        public List<string> Recipients { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
    }
}
