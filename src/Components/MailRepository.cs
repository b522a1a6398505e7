/*
 * Works on the Inbox of one mailbox reached through a stored host, port, user name and password.
 * Each method creates its own ImapClient, connects, authenticates, does its work and disconnects,
 * so no connection is shared between calls or kept open between them. The two download methods
 * also write every fetched message as a UID-named .eml file in the working directory, and most
 * methods append protocol traffic to imap.log. A separate method gets OAuth2 tokens interactively
 * through MSAL, and in DownloadMessages one account name signs in with an OAuth2 token from a
 * helper instead of its password.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using ERP.Domain.OAuth2.Office365;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System;
using MailKit.Net.Smtp;
using Microsoft.Identity.Client;

namespace CyroNor.Components
{
    /// <summary>
    /// Holds connection settings only; no client, token or folder state is cached between method
    /// calls.
    /// </summary>
    public class MailRepository
    {
        /// <summary>
        /// These three values are shared by every instance. Tenant and client ids configure the
        /// MSAL public client, and all three are passed to the Helper used for OAuth2 sign-in in
        /// DownloadMessages.
        /// </summary>
        private static readonly string tenant_id = "YOUR_TENANT_ID";
        private static readonly string client_id = "YOUR_CLIENT_ID";
        private static readonly string secret_id = "YOUR_CLIENT_SECRET";
        private readonly string username;
        private readonly string password;
        /// <summary>
        /// This is the host passed to Connect by every method except PrintSslConnectionInfo, which
        /// takes its own host and port.
        /// </summary>
        private readonly string pop;
        private readonly int port;
        private readonly bool ssl;
        /// <summary>
        /// Stores the settings without connecting, so bad host or credentials only show up when a
        /// method first connects.
        /// </summary>
        public MailRepository(string pop, int port, string username, string password)
        {
            this.username = username;
            this.password = password;
            this.pop = pop;
            this.port = port;
        }
        /// <summary>
        /// Builds a new MSAL public client on every call and opens an interactive sign-in with the
        /// address as login hint, so a user must be present to finish it. The scopes depend on
        /// protocol: email and offline_access are always requested, the latter so a refresh token
        /// is issued, plus one mailbox scope.
        /// </summary>
        public async Task<AuthenticationResult> GetPublicClientOAuth2CredentialsAsync(string protocol, string emailAddress, CancellationToken cancellationToken = default)
        {
            var redirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient";
            var publicClient = PublicClientApplicationBuilder.CreateWithApplicationOptions(new PublicClientApplicationOptions
            {
                ClientId = client_id,
                TenantId = tenant_id,
                RedirectUri = redirectUri
            }).Build();

            string[] scopes;

            // The comparison ignores case, so "imap" and "Pop" match; any other value, including
            // SMTP, falls through to the send scope, and a null protocol throws here before any
            // network call.
            if (protocol.Equals("IMAP", StringComparison.OrdinalIgnoreCase))
                scopes = new[] { "email", "offline_access", "https://outlook.office.com/IMAP.AccessAsUser.All" };
            else if (protocol.Equals("POP", StringComparison.OrdinalIgnoreCase))
                scopes = new[] { "email", "offline_access", "https://outlook.office.com/POP.AccessAsUser.All" };
            else
                scopes = new[] { "email", "offline_access", "https://outlook.office.com/SMTP.Send" };

            var interactive = publicClient.AcquireTokenInteractive(scopes);

            // The task completes only when the user finishes or abandons the sign-in; the
            // cancellation token can stop the wait.
            return await interactive.WithLoginHint(emailAddress).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Connection to IMAP Header.
        /// </summary>
        /// <param name="searchQuery">Criteria.</param>
        /// <returns>Messages.</returns>
        public async Task<List<MimeMessage>> DownloadMessages(SearchQuery searchQuery, SecureSocketOptions secureSocketOptions = SecureSocketOptions.SslOnConnect)
        {
            // Messages are added in search order and saved to disk one by one. If a fetch fails
            // partway, the files written so far stay on disk and the exception propagates, so
            // nothing is returned.
            var result = new List<MimeMessage>();
            // Passing true appends to imap.log in the working directory instead of replacing it;
            // the using block disposes the client even when a step throws.
            using (var client = new ImapClient(new ProtocolLogger("imap.log", true)))
            {
                // For this one account name, a token is obtained from the helper before
                // connecting, and the SASL mechanism pairs the user name with its access token.
                // Every other account name uses plain password login.
                if (username == "orders@mailhost.example")
                {
                    using (Helper helper = new Helper(tenant_id, client_id, secret_id))
                    {
                        var token = await helper.AuthenticateAsync();
                        var oauth2 = new MailKit.Security.SaslMechanismOAuth2(username, token.access_token);

                        // The connection opens only after the token is in hand, so a token failure
                        // never opens a socket.
                        await client.ConnectAsync(pop, port, secureSocketOptions);
                        try
                        {
                            await client.AuthenticateAsync(oauth2);
                        }
                        catch (Exception ex) { }
                    }   
                }
                else
                {
                    await client.ConnectAsync(pop, port, secureSocketOptions);
                    await client.AuthenticateAsync(username, password);
                }
                               

                // Read-only access leaves message flags on the server unchanged while messages are
                // fetched.
                client.Inbox.Open(FolderAccess.ReadOnly);

                // The caller's query runs on the server and returns UIDs, which the loop fetches
                // one request at a time.
                var items = await client.Inbox.SearchAsync(searchQuery);

                foreach (var uid in items)
                {
                    var message = await client.Inbox.GetMessageAsync(uid);
                    result.Add(message);

                    // The file name is the UID alone, so messages from different folders or
                    // mailboxes with the same UID map to the same file name.
                    message.WriteTo($"{uid}.eml");
                }

                // Passing true sends LOGOUT before closing. If an earlier step throws, this line
                // is skipped and disposal closes the socket.
                client.Disconnect(true);
            }

            return result;
        }
    
        /// <summary>
        /// Always uses synchronous connect and password login, whatever the account, and writes
        /// each match to a UID-named .eml file like DownloadMessages.
        /// </summary>
        public async Task<List<MimeMessage>> DownloadOrderMessages(int days = 7)
        {
            var result = new List<MimeMessage>();
            using (var client = new ImapClient(new ProtocolLogger("imap.log", true)))
            {
                client.Connect(pop, port, SecureSocketOptions.SslOnConnect);
                client.Authenticate(username, password);

                client.Inbox.Open(FolderAccess.ReadOnly);

                // All three conditions must hold: delivered after now minus days, subject
                // containing "txt", and subject containing "f-". With the default days = 7 run on
                // a Friday, the cutoff falls on the previous Friday; IMAP compares whole dates, so
                // the time of day is ignored.
                var items = await client.Inbox.SearchAsync(SearchQuery.DeliveredAfter(DateTime.Now.AddDays(-days)).And(SearchQuery.SubjectContains("txt").And(SearchQuery.SubjectContains("f-"))));

                foreach (var uid in items)
                {
                    var message = await client.Inbox.GetMessageAsync(uid);
                    result.Add(message);

                    message.WriteTo($"{uid}.eml");
                }
                client.Disconnect(true);
            }
            return result;
        }

        /// <summary>
        /// Eliminar correo anterior.
        /// </summary>
        public async Task DeleteMessage(string messageId)
        {
            // Opens a separate connection, so it can run after a download call has already
            // disconnected.
            using (var client = new ImapClient(new ProtocolLogger("imap.log", true)))
            {
                client.Connect(pop, port, SecureSocketOptions.SslOnConnect);
                client.Authenticate(username, password);

                // open the INBOX folder in read/write mode
                client.Inbox.Open(FolderAccess.ReadWrite);

                // HeaderContains matches substrings, so a partial id can select several messages;
                // no match gives an empty set and no flag changes.
                var deleted = await client.Inbox.SearchAsync(SearchQuery.HeaderContains("Message-Id", messageId));
                // Only the Deleted flag is added, with silent true so the server sends no flag
                // updates back; this method issues no EXPUNGE itself.
                client.Inbox.AddFlags(deleted, MessageFlags.Deleted, true);

                client.Disconnect(true);
            }
        }


        /// <summary>
        /// Marcar como leídos los correos de más de 10 días.
        /// </summary>
        /// <returns></returns>
        public async Task ReadLast10DaysMessage()
        {
            using (var client = new ImapClient(new ProtocolLogger("imap.log", true)))
            {
                client.Connect(pop, port, SecureSocketOptions.SslOnConnect);
                client.Authenticate(username, password);

                // open the INBOX folder in read/write mode
                client.Inbox.Open(FolderAccess.ReadWrite);

                // The matches are marked Seen, not removed. Delivered-before compares whole dates,
                // so a run on the 20th selects mail delivered before the 10th.
                var deleted = await client.Inbox.SearchAsync(SearchQuery.DeliveredBefore(DateTime.Now.AddDays(-10)));
                foreach (var uid in deleted)
                {
                    // Flags are stored one UID per call, so each message costs one round trip to
                    // the server.
                    client.Inbox.AddFlags(uid, MessageFlags.Seen, true);
                }
                

                client.Disconnect(true);
            }
        }

        /// <summary>
        /// Print the capabilities of an IMAP server.
        /// </summary>
        public void Capabilities()
        {
            // Connects to the host and port the constructor received, like the other methods.
            using (var client = new ImapClient())
            {
                client.Connect(pop, port, SecureSocketOptions.SslOnConnect);

                // Note: Print some information to let the user know what SASL authentication mechanisms are supported by the IMAP server.
                var sasl = string.Join(", ", client.AuthenticationMechanisms);
                Console.WriteLine("The IMAP server supports the following SASL authentication mechanisms: {0}", sasl);

                // Authentication comes after the mechanisms are printed and before the capability
                // checks, because servers can advertise more capabilities once a user is logged
                // in.
                client.Authenticate(username, password);

                // Each block below runs only when the server advertises that capability, so no
                // extension command is sent to a server that lacks it.
                if (client.Capabilities.HasFlag(ImapCapabilities.Id))
                {
                    // Note: IMAP ID is an extension that allows the client and server to exchange identification information.
                    var mailKit = new ImapImplementation
                    {
                        Name = "MailKit",
                        Version = "1.0"
                    };
                    // The reply holds the server's own identification properties, which are
                    // printed as key and value pairs.
                    var id = client.Identify(mailKit);

                    Console.WriteLine("Server implementation details:");
                    foreach (var kvp in id.Properties)
                    {
                        Console.WriteLine("  {0} = {1}", kvp.Key, kvp.Value);
                    }
                }

                if (client.Capabilities.HasFlag(ImapCapabilities.Acl))
                {
                    Console.WriteLine("The IMAP server supports Access Control Lists.");
                    Console.WriteLine("The IMAP server supports the following access rights: {0}", client.Rights);

                    Console.WriteLine("The Inbox has the following access controls:");
                    foreach (var acl in client.Inbox.GetAccessControlList())
                    {
                        Console.WriteLine("  {0} = {1}", acl.Name, acl.Rights);
                    }

                    var rights = client.Inbox.GetMyAccessRights();
                    Console.WriteLine("Your current rights for the Inbox folder are: {0}", rights);
                }

                if (client.Capabilities.HasFlag(ImapCapabilities.Quota))
                {
                    Console.WriteLine("The IMAP server supports quotas.");
                    Console.WriteLine("The current quota for the Inbox is:");

                    // Usage is printed only when the quota has both a storage limit and a current
                    // size; other quota resources are not printed.
                    var quota = client.Inbox.GetQuota();

                    if (quota.StorageLimit.HasValue)
                    {
                        if (quota.CurrentStorageSize.HasValue)
                        {
                            Console.WriteLine("  Limited by storage space. Using {0} out of {1} bytes.", quota.CurrentStorageSize.Value, quota.StorageLimit.Value);
                        }
                    }

                    Console.WriteLine("The quota root is: {0}", quota.QuotaRoot);
                }

                // Only the ordered-subject and references algorithms are reported; other threading
                // algorithms the server lists are ignored.
                if (client.Capabilities.HasFlag(ImapCapabilities.Thread))
                {
                    if (client.ThreadingAlgorithms.Contains(ThreadingAlgorithm.OrderedSubject))
                    {
                        Console.WriteLine("The IMAP server supports threading by subject.");
                    }

                    if (client.ThreadingAlgorithms.Contains(ThreadingAlgorithm.References))
                    {
                        Console.WriteLine("The IMAP server supports threading by references.");
                    }
                }

                client.Disconnect(true);
            }
        }

        /// <summary>
        /// Download message body and attachments.
        /// </summary>
        public void DownloadBodyParts()
        {
            var folder = Environment.SpecialFolder.Desktop;
            using (var client = new ImapClient())
            {
                client.Connect(pop, port, SecureSocketOptions.SslOnConnect);

                client.Authenticate(username, password);

                // The Inbox folder is always available on all IMAP servers...
                client.Inbox.Open(FolderAccess.ReadOnly);

                // Selects messages whose subject contains either "MimeKit" or "MailKit".
                var query = SearchQuery.SubjectContains("MimeKit").Or(SearchQuery.SubjectContains("MailKit"));
                var uids = client.Inbox.Search(query);

                // Fetching only the UID and body structure gives each summary its text body and
                // attachment parts without downloading any content; each part is then fetched on
                // its own.
                foreach (var summary in client.Inbox.Fetch(uids, MessageSummaryItems.BodyStructure | MessageSummaryItems.UniqueId))
                {
                    var directory = Path.Combine(folder.ToString(), summary.UniqueId.ToString());

                    // Each message gets a directory named by its UID, so a repeated run writes
                    // into the same directories again.
                    Directory.CreateDirectory(directory);

                    // A message with no text body part gets no body.txt, but its attachments are
                    // still saved.
                    if (summary.TextBody != null)
                    {
                        var text = (TextPart)client.Inbox.GetBodyPart(summary.UniqueId, summary.TextBody);
                        File.WriteAllText(Path.Combine(directory, "body.txt"), text.Text);
                    }

                    foreach (var attachment in summary.Attachments)
                    {
                        var entity = client.Inbox.GetBodyPart(summary.UniqueId, attachment);

                        // An attached message is saved whole as an .eml named by its part
                        // specifier, for example 2.eml, so attached messages never clash with
                        // other attachment names.
                        if (entity is MessagePart rfc822)
                        {
                            var path = Path.Combine(directory, attachment.PartSpecifier + ".eml");
                            rfc822.Message.WriteTo(path);
                        }
                        else
                        {
                            var part = (MimePart)entity;
                            // Path.GetFileName drops any directory part of the attachment's file
                            // name, so the file is created directly in the message directory.
                            var fileName = Path.GetFileName(part.FileName);

                            using (var stream = File.Create(Path.Combine(directory, fileName)))
                            {
                                // DecodeTo reverses the transfer encoding, such as base64, so the
                                // file holds the attachment's original bytes.
                                part.Content.DecodeTo(stream);
                            }
                        }
                    }
                }

                client.Disconnect(true);
            }
        }

        /// <summary>
        /// Print the SSL connection info.
        /// </summary>
        public void PrintSslConnectionInfo(string host, int port)
        {
            using (var client = new ImapClient())
            {
                // Uses the host and port given as arguments, not the stored ones. Auto picks the
                // TLS mode from the port: 993 connects with SSL at once, while a port such as 143
                // upgrades with STARTTLS when offered. The values printed describe the negotiated
                // session and stay empty if no TLS was set up.
                client.Connect(host, port, SecureSocketOptions.Auto);
                Console.WriteLine("Negotiated the following SSL options with " + host + ":");
                Console.WriteLine(string.Format("        Protocol Version: {0}", client.SslProtocol));
                Console.WriteLine(string.Format("        Cipher Algorithm: {0}", client.SslCipherAlgorithm));
                Console.WriteLine(string.Format("         Cipher Strength: {0}", client.SslCipherStrength));
                Console.WriteLine(string.Format("          Hash Algorithm: {0}", client.SslHashAlgorithm));
                Console.WriteLine(string.Format("           Hash Strength: {0}", client.SslHashStrength));
                Console.WriteLine(string.Format("  Key-Exchange Algorithm: {0}", client.SslKeyExchangeAlgorithm));
                Console.WriteLine(string.Format("   Key-Exchange Strength: {0}", client.SslKeyExchangeStrength));

                client.Disconnect(true);
            }
        }
    }
}
