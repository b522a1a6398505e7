/*
 * Builds and sends the files that the Evrarex interface reads for transfers and trip plans, and
 * reads every setting it needs from AppSettings. SendTransferToEvrarex and
 * SendTripPlanningToEvrarex first check CanConnectToEvrarex. They then load the record in a new
 * lazy-loading context and use the IDEvrarex deposit field to decide whether the record concerns a
 * deposit the provider manages. Next they hand the record to the SLO20OF or SLO20OC writer and
 * push the resulting local files over SFTP through UploadFile. Failures become management error
 * notifications rather than exceptions, except when SendTransferToEvrarex is called directly.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Components.Notification;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Components;

namespace CyroNor.Evrarex
{
    public class EvrarexManager
    {
        /// <summary>
        /// Each property calls AppSettings on every access and caches nothing, so a settings change
        /// is seen on the next call.
        /// </summary>
        public static string CustomerCode => AppSettings.GetValue("CyroNor.Evrarex.CustomerCode");
        public static string AttachmentPath => AppSettings.GetValue("CyroNor.Evrarex.AttachmentPath");
        public static string FTPUser => AppSettings.GetValue("CyroNor.Evrarex.FTP.User");
        public static string FTPPassword => AppSettings.GetValue("CyroNor.Evrarex.FTP.Password");
        public static string FTPServer => AppSettings.GetValue("CyroNor.Evrarex.FTP.Server");
        public static string FTPHostKey => AppSettings.GetValue("CyroNor.Evrarex.FTP.HostKey");
        public static string FTPPath => AppSettings.GetValue("CyroNor.Evrarex.FTP.Path");
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Evrarex.IsConnected");
        /// <summary>
        /// Builds the remote folder for one file type. "Article" returns FTPPath plus "/ART"
        /// directly, and the three SLO codes fall through to FTPPath plus "/" plus their subfolder.
        /// With FTPPath "root", "SLO20OF" gives "root/OUT/ORF". A type not listed keeps the empty
        /// string and yields "root/". depositCode is not read here.
        /// </summary>
        private static string _getFtpPath(string depositCode, string classType)
        {
            string ftpPath = string.Empty;
            switch (classType)
            {
                case "Article": { return FTPPath + "/ART"; }
                case "SLO20OC": { ftpPath = "OUT/ORC"; break; }
                case "SLO20OCC": { ftpPath = "IN/DDT"; break; }
                case "SLO20OF": { ftpPath = "OUT/ORF"; break; }
            }
            return FTPPath + "/" + ftpPath;
        }
        public static void UploadFile(string depositCode, string classType, string fileName)
        {
            // Opens a new SFTP session on port 22 for each file. The using declaration disposes
            // the client when the method ends, even if the upload throws before Disconnect.
            using var client = new SftpClient(FTPServer, 22, FTPUser, FTPPassword);
            client.TrustOnly(FTPHostKey);
            client.Connect();
            var fi = new FileInfo(fileName);
            // The remote name is the remote folder plus the local file name without its directory.
            // For example, "C:\att\SLO20OF\T1.csv" as an SLO20OF file goes to FTPPath +
            // "/OUT/ORF/T1.csv".
            using (var fileStream = File.OpenRead(fi.FullName)) client.UploadFile(fileStream, _getFtpPath(depositCode, classType) + "/" + fi.Name);
            client.Disconnect();
        }
        /// <summary>
        /// Deposits count as provider-managed only when their IDEvrarex additional field holds a
        /// non-empty value and is not deleted.
        /// </summary>
        public static async Task<List<int>> GetDepositIds(ErpDatabaseContainer dbContext)
        {
            // Returns the RecordId of each matching field row, which is a deposit id.
            // SendTripPlanningToEvrarex tests trip rows against this list.
            return await dbContext.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Name == "IDEvrarex" && x.AdditionalFieldDefinition.Table.Name == "Deposits" && x.Value != null && x.Value != "" && !x.IsDeleted)
            .Select(x => x.RecordId).ToListAsync();
        }
        /// <summary>
        /// Returns null when the deposit has no IDEvrarex field; an empty value can also come back,
        /// so callers test with IsNullOrEmpty.
        /// </summary>
        public static string GetDepositCode(ErpDatabaseContainer dbContext, int depositId)
        {
            // FirstOrDefault takes the first matching row's value. Empty values are not filtered
            // here, unlike in GetDepositIds.
            return dbContext.AdditionalFields.Where(x => x.RecordId == depositId && x.AdditionalFieldDefinition.Name == "IDEvrarex" && x.AdditionalFieldDefinition.Table.Name == "Deposits" && !x.IsDeleted)
            .Select(x => x.Value).FirstOrDefault();
        }

        public static bool CanConnectToEvrarex()
        {
            // The interface counts as usable only when the IsConnected flag is true and six
            // settings are non-empty: user, password, server, path, attachment path and customer
            // code. FTPHostKey is not among the values checked.
            if (!IsConnected) return false;
            if (string.IsNullOrEmpty(FTPUser)) return false;
            if (string.IsNullOrEmpty(FTPPassword)) return false;
            if (string.IsNullOrEmpty(FTPServer)) return false;
            if (string.IsNullOrEmpty(FTPPath)) return false;
            if (string.IsNullOrEmpty(AttachmentPath)) return false;
            if (string.IsNullOrEmpty(CustomerCode)) return false;
            return true;
        }
        public static async Task TrySendTransferToEvrarex(int productTransactionId)
        {
            try
            {
                await SendTransferToEvrarex(productTransactionId);
            }
            catch (Exception ex)
            {
                // The notification carries the transaction id in its title, and the current
                // session user plus the exception message in its body. The stack trace is not
                // included.
                NotificationManager.SendNotification(NotificationArea.Management, NotificationType.Error, $"Evrarex Interface: {productTransactionId}", $"User: {SessionHandler.CurrentSession.UserId} - Exception: {ex.Message}");
            }
        }
        public static async Task SendTransferToEvrarex(int productTransactionId)
        {
            // Throws rather than returning so that TrySendTransferToEvrarex reports a disabled
            // interface as a notification.
            if (!CanConnectToEvrarex()) throw new Exception("Evrarex Interface not enabled");
            // Lazy loading is enabled because the writers walk navigation properties such as
            // ProductTransactionRows, Pallet.Product and ProductionOrderRow.
            using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            dbContext.Configuration.LazyLoadingEnabled = true;
            var transfer = await dbContext.ProductTransactions.Where(x => x.Id == productTransactionId).AsNoTracking().FirstAsync();
            if (transfer == null) throw new Exception("Evrarex: Cannot find tranasction");
            // A transfer with no holder deposit, or one whose deposit has no IDEvrarex code, is
            // skipped without any notification.
            if (transfer.HolderDepositId.IsNullOrZero()) return;
            if (string.IsNullOrEmpty(GetDepositCode(dbContext, transfer.HolderDepositId.Value))) return;
            // The SLO20OF file is written first because its distinct product ids feed the article
            // file. The article file is uploaded to ART before the SLO20OF file goes to OUT/ORF.
            var result = await SLO20OF.SLO20OF.Write(dbContext, transfer);
            var resultArticle = await Articles.Article.Write(result.distinctProducts);
            UploadFile(result.depositCode, nameof(Articles.Article), resultArticle);
            UploadFile(result.depositCode, nameof(SLO20OF.SLO20OF), result.fileName);
        }
        /// <summary>
        /// Any failure here is reported as a notification, like the transfer path.
        /// </summary>
        public static async Task SendTripPlanningToEvrarex(int tripId)
        {
            try
            {
                // This path returns quietly when the interface is disabled, whereas
                // SendTransferToEvrarex throws.
                if (!CanConnectToEvrarex()) return;
                using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
                dbContext.Configuration.LazyLoadingEnabled = true;
                var trip = await dbContext.Trips.Where(x => x.Id == tripId).AsNoTracking().FirstAsync();
                if (trip == null) return;
                var depositIds = await GetDepositIds(dbContext);
                // The plan is sent only if at least one non-deleted trip row points at a deposit
                // that has an IDEvrarex code.
                if (!trip.TripRows.Where(x => !x.IsDeleted && depositIds.Contains(x.DepositId)).Any()) return;
                var result = await SLO20OC.SLO20OC.Write(dbContext, trip);
                // The SLO20OC writer's output goes to FTPPath + "/OUT/ORC".
                UploadFile(result.depositCode, nameof(SLO20OC.SLO20OC), result.filePath);
            }
            catch (Exception ex)
            {
                NotificationManager.SendNotification(NotificationArea.Management, NotificationType.Error, $"Evrarex Interface: {tripId}", $"User: {SessionHandler.CurrentSession.UserId} - Exception: {ex.Message}");
            }
        }
    }
}
