/*
 * Turns an Email into a MIME message with MailKit and sends it over a new SMTP connection on each
 * call, using the server settings given to the constructor. Building the message copies each
 * attachment's content and then disposes the attachment, so the Email's attachments cannot be sent
 * a second time. Send reports a failed send by returning false.
 */
using System;
using System.IO;
using System.Linq;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace ERP.Domain.Components
{
    /// <summary>Sends mails through an SMTP server.</summary>
    public class MailSender
    {
        private readonly string _sender;
        private readonly string _smtp;
        private readonly int _port;
        private readonly string _user;
        private readonly string _password;
        private readonly bool _ssl;

        public MailSender(string sender, string smtp, int port, string user, string password, bool ssl) {
            _sender = sender;
            _smtp = smtp;
            _port = port;
            _user = user;
            _password = password;
            _ssl = ssl;
        }

        /// <summary>The MIME message of the mail, its body as HTML or as plain text.</summary>
        public MimeMessage GetMailMessage(Email email, bool isBodyHtml) {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(_sender));
            // Blank recipients are skipped and the rest are trimmed; MailboxAddress.Parse throws
            // on an address it cannot read, and Send(Email) builds the message before its try, so
            // that exception reaches its caller.
            foreach (var recipient in email.Recipients.Where(x => !string.IsNullOrWhiteSpace(x)))
                message.To.Add(MailboxAddress.Parse(recipient.Trim()));
            message.Subject = email.Subject ?? string.Empty;
            var body = new BodyBuilder();
            if (isBodyHtml) body.HtmlBody = email.Body;
            else body.TextBody = email.Body;
            foreach (var attachment in email.Attachments) {
                var content = new MemoryStream();
                // Rewinding lets a stream that has already been read still copy in full.
                attachment.ContentStream.Position = 0;
                attachment.ContentStream.CopyTo(content);
                body.Attachments.Add(attachment.Name, content.ToArray());
                // The message keeps its own copy: the file behind the attachment is released at once.
                attachment.Dispose();
            }
            message.Body = body.ToMessageBody();
            return message;
        }

        public bool Send(Email email) => Send(GetMailMessage(email, false));

        /// <summary>Sends the message; false when the server could not be reached or refused it.</summary>
        public bool Send(MimeMessage message) {
            try {
                using (var client = new SmtpClient()) {
                    // With ssl, MailKit chooses the security from the port (Auto); without it the
                    // connection stays unencrypted.
                    client.Connect(_smtp, _port, _ssl ? SecureSocketOptions.Auto : SecureSocketOptions.None);
                    // Logs in only when a user is set and the server advertises authentication.
                    if (!string.IsNullOrEmpty(_user) && client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        client.Authenticate(_user, _password);
                    client.Send(message);
                    client.Disconnect(true);
                }
                return true;
            }
            catch (Exception e) {
                Console.Error.WriteLine($"Mail not sent: {e.Message}");
                return false;
            }
        }
    }
}
