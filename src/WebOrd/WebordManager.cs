/*
 * Holds the mail-based order exchange. It has flags derived from settings and the license, sends
 * purchase orders through DynaOrdOutput, and reads inbound orders from a mailbox. ImportInbound
 * and GetInbounds download messages from the last seven days whose subjects match the DDT naming
 * pattern, and save each attachment into a fresh temporary folder. They then hand each saved file
 * to DynaOrdInput and delete the folder afterwards. ImportInbound creates the inbound
 * transactions, while GetInbounds only parses them and returns the new ones. _getAttachmentPath
 * keeps every saved file inside that temporary folder.
 */
namespace CyroNor.WebOrd
{
    using CyroNor.Components;
    using CyroNor.Input;
    using CyroNor.Output;
    using ERP.Database;
    using ERP.Domain;
    using ERP.Domain.Components;
    using ERP.Domain.Utilities.String;

    using MailKit;
    using MailKit.Search;
    using MailKit.Security;

    using MimeKit;

    using MongoDB.Driver;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using ERP.Domain.Utilities.MathExtensions;

    public static class WebordManager
    {
        //  PROPERTIES..........................................................

        public static bool IsDynaOrdEnabled
        {
            // Enabled only when both the sender address and the password settings are non-empty.
            get { return !string.IsNullOrEmpty(AppSettings.GetValue("Webord.MailSettings.Sender")) && !string.IsNullOrEmpty(AppSettings.GetValue("Webord.MailSettings.Password")); }
        }

        public static bool IsDyna_AI_OrdEnabled
        {
            // Needs both the DynaAI setting and at least one Mongo connection reported by
            // MongoManager.
            get { return AppSettings.GetValue<bool>("Webord.DynaAI.IsActive") && MongoManager.IsThereAnyMongo(); }
        }

        public static bool _isFenlelio
        {
            get
            {
                // Company code from the active license. Only the five listed codes return true,
                // and DynaDdtOutput writes certification codes only in that case.
                string customerCode = ProductActivator.GetActiveLicenseData<string>("Customer.CompanyCode");

                switch (customerCode)
                {
                    case "RALVIVEX":
                    case "RENVIVAN":
                    case "RALMEVEX":
                    case "ASA":
                    case "TELRIRIA":
                        return true;
                    default:
                        return false;
                }
            }
        }

        //  METHODS..........................................................

        public static bool SendPurchaseOrder(int purchaseOrderId, string recipient)
        {
            // The id is cast to int? so IsNullOrZero can be used. An id of 0 returns false without
            // sending anything.
            if (!((int?)purchaseOrderId).IsNullOrZero())
            {
                List<string> recipients = new List<string>();
                recipients.Add(recipient);
                Console.WriteLine(recipient);
                // The single recipient is wrapped in a list, and the third argument is passed as
                // null.
                bool sent = DynaOrdOutput.SendEmail(purchaseOrderId, recipients, null);
                Console.WriteLine(sent);
                return sent;
            }
            return false;
        }

        public static async Task ImportInbound()
        {
            MailRepository inbox =
            new MailRepository(AppSettings.GetValue("Webord.MailSettings.POP"),
                               AppSettings.GetValue<int>("Webord.MailSettings.PopPort"),
                               AppSettings.GetValue("Webord.MailSettings.Sender"),
                               AppSettings.GetValue("Webord.MailSettings.Password"));

            // All three subject terms must match, along with delivery within the last seven days.
            // These are the pieces present in subjects built by DynaDdtOutput._buildEmail.
            List<MimeMessage> messages =
                await inbox.DownloadMessages(SearchQuery.DeliveredAfter(DateTime.Now.AddDays(-7))
                                                        .And(SearchQuery.SubjectContains("txt")
                                                        .And(SearchQuery.SubjectContains("c-")
                                                        .And(SearchQuery.SubjectContains("-sp-")))), SecureSocketOptions.SslOnConnect);

            // The file-time suffix gives each run its own folder, so concurrent or repeated runs
            // do not mix attachments.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Path.GetTempPath(), $"DynaOrd{DateTime.Now.ToFileTime()}"));
            directoryInfo.Create();

            foreach (MimeMessage message in messages)
            {
                foreach (MimeEntity attachment in message.Attachments)
                {
                    // The name comes from Content-Disposition, or from the Content-Type name when
                    // no disposition is present.
                    string filename = attachment.ContentDisposition?.FileName ??
                                      attachment.ContentType.Name;

                    string filepath = _getAttachmentPath(directoryInfo, filename);

                    using (var stream = File.Create(filepath))
                    {
                        // An attached message is written out whole, while any other part is
                        // decoded from its transfer encoding into the raw file bytes.
                        if (attachment is MessagePart)
                        {
                            var rfc822 = (MessagePart)attachment;

                            rfc822.Message.WriteTo(stream);
                        }
                        else
                        {
                            var part = (MimePart)attachment;

                            part.Content.DecodeTo(stream);
                        }
                    }

                    attachment.Dispose();

                    // Called after the using block has closed the stream, so DynaOrdInput reads a
                    // complete file.
                    DynaOrdInput.CreateInbound(filepath);
                }

                message.Dispose();
            }

            // Recursive delete removes the folder together with every saved attachment.
            directoryInfo.Delete(true);
        }

        /// <summary>
        /// Same download-and-save sequence as ImportInbound, but each file is only parsed against
        /// transactionTypeId. Nothing is created here, and null results are dropped.
        /// </summary>
        public static async Task<List<ProductTransaction>> GetInbounds(int transactionTypeId)
        {
            List<Exception> exceptions = new List<Exception>();
            List<ProductTransaction> productTransactions = new List<ProductTransaction>();

            try
            {
                MailRepository inbox =
                              new MailRepository(AppSettings.GetValue("Webord.MailSettings.POP"),
                                                 AppSettings.GetValue<int>("Webord.MailSettings.PopPort"),
                                                 AppSettings.GetValue("Webord.MailSettings.Sender"),
                                                 AppSettings.GetValue("Webord.MailSettings.Password"));

                List<MimeMessage> messages =
                                  await inbox.DownloadMessages(SearchQuery.DeliveredAfter(DateTime.Now.AddDays(-7))
                                                                          .And(SearchQuery.SubjectContains("txt")
                                                                          .And(SearchQuery.SubjectContains("c-")
                                                                          .And(SearchQuery.SubjectContains("-sp-")))), SecureSocketOptions.SslOnConnect);

                DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Path.GetTempPath(), $"DynaOrd{DateTime.Now.ToFileTime()}"));
                directoryInfo.Create();

                foreach (MimeMessage message in messages)
                {
                    foreach (MimeEntity attachment in message.Attachments)
                    {
                        string filename = attachment.ContentDisposition?.FileName ??
                                          attachment.ContentType.Name;

                        string filepath = _getAttachmentPath(directoryInfo, filename);

                        using (var stream = File.Create(filepath))
                        {
                            if (attachment is MessagePart)
                            {
                                var rfc822 = (MessagePart)attachment;

                                rfc822.Message.WriteTo(stream);
                            }
                            else
                            {
                                var part = (MimePart)attachment;

                                part.Content.DecodeTo(stream);
                            }
                        }

                        // A null result means the file produced no transaction and is skipped.
                        ProductTransaction productTransaction = DynaOrdInput.GetInbound(filepath, transactionTypeId);
                        if (productTransaction != null)
                        {
                            productTransactions.Add(productTransaction);
                        }

                        attachment.Dispose();
                    }

                    message.Dispose();
                }

                directoryInfo.Delete(true);
            }
            catch (Exception e)
            {
                // The collected exception is rethrown, so a failure is reported to the caller
                // instead of a partial list.
                exceptions.Add(new Exception("ERROR LOADING DOCUMENTS", e));
                throw exceptions.Last();
            }

            // Only transactions flagged as new are returned.
            return productTransactions.Where(x => x.IsNew).ToList();
        }

        private static string _getAttachmentPath(DirectoryInfo directoryInfo, string filename)
        {
            // The base path ends in exactly one separator, so the StartsWith check cannot match a
            // sibling folder sharing a prefix, such as DynaOrd123 against DynaOrd1234.
            string baseDirectory = directoryInfo.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFileName drops any directory part of the attachment name, and GetFullPath
            // resolves what remains.
            string filepath = Path.GetFullPath(Path.Combine(baseDirectory, Path.GetFileName(filename)));

            // Rejects a path outside the folder or equal to the folder itself. For example, a name
            // of ".." resolves to the parent folder and throws.
            if (!filepath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase) || filepath.Length == baseDirectory.Length)
            {
                throw new InvalidOperationException($"Invalid attachment file name: {filename}");
            }

            return filepath;
        }
    }
}
