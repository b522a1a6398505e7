/*
 * Connects the ERP to an external warehouse over SFTP. Outbound, it writes order and article CSV
 * files for transfers and trips and uploads them to a folder chosen from the customer code, the
 * deposit code and the file kind. Inbound, it downloads receipt files for each deposit, parses
 * each one into a product transaction and later moves the processed remote file into a PARSED
 * subfolder. A deposit takes part only if it has a non-empty "IDDELMA" additional field, and that
 * field's value is the deposit code used in the paths. Every setting is read again from
 * AppSettings each time it is accessed.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components.Notification;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroNor.Drarotix.SLO20OF;
using CyroNor.Drarotix.SLO20OCC;
using CyroNor.Drarotix.SLO20OC;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Components;
using CyroNor.Components;

namespace CyroNor.Drarotix
{
	public class DrarotixManager
	{
		public static string CustomerCode => AppSettings.GetValue("CyroNor.Drarotix.CustomerCode");

		public static string AttachmentPath => AppSettings.GetValue("CyroNor.Drarotix.AttachmentPath");

		public static string FTPUser => AppSettings.GetValue("CyroNor.Drarotix.FTP.User");

		public static string FTPPassword => AppSettings.GetValue("CyroNor.Drarotix.FTP.Password");

		public static string FTPServer => AppSettings.GetValue("CyroNor.Drarotix.FTP.Server");

		public static string FTPHostKey => AppSettings.GetValue("CyroNor.Drarotix.FTP.HostKey");

		public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Drarotix.IsConnected");

		/// <summary>
		/// Builds the remote folder. For customer "100001", deposit "10" and "SLO20OF" the result
		/// is "public/RALVIVEX/DRAROTIX_NA/OUT/ORF". Article files skip the deposit and go to
		/// "&lt;prefix&gt;/ART". Unknown codes leave their segment empty.
		/// </summary>
		private static string _getFtpPath(string depositCode, string classType)
		{
			string first = string.Empty;
			string path = string.Empty;
			string type = string.Empty;

			switch (CustomerCode)
			{
				case "100000":
					first = "public/SDV";
					break;

				case "100001":
					first = "public/RALVIVEX";
					break;

				case "100008":
					first = "public/ASA";
					break;
			}

			switch (depositCode)
			{
				case "01":
					path = "DRAROTIX_VR";
					break;

				case "10":
					path = "DRAROTIX_NA";
					break;
			}

			switch (classType)
			{
				case "Article":
					return first + "/ART";

				case "SLO20OC":
					type = "OUT/ORC";
					break;

				case "SLO20OCC":
					type = "IN/DDT";
					break;

				case "SLO20OF":
					type = "OUT/ORF";
					break;
			}

			return first + "/" + path + "/" + type;
		}

		public static void UploadFile(string depositCode, string classType, string fileName)
		{
			using (var sFtp = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
			{
				// Only a server that presents the configured host key is accepted for the
				// connection.
				sFtp.TrustOnly(FTPHostKey);
				sFtp.Connect();

				var fileInfo = new FileInfo(fileName);
				using (var fileStream = File.OpenRead(fileInfo.FullName))
				{
					sFtp.UploadFile(fileStream, $"{_getFtpPath(depositCode, classType)}/{fileInfo.Name}");
				}

				sFtp.Disconnect();
			}
		}

		/// <summary>
		/// The remote file is deleted first, and then the local copy is uploaded under PARSED
		/// beside it, so "…/IN/DDT/a.csv" becomes "…/IN/DDT/PARSED/a.csv". LocalFileName and
		/// FptFileName must both be set, as GetDelmasProductTransactions does.
		/// </summary>
		public static void MoveFileToParsed(DrarotixOutbound drarotixOutbound)
		{
			using (var sFtp = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
			{
				sFtp.TrustOnly(FTPHostKey);
				sFtp.Connect();
				sFtp.Delete(drarotixOutbound.FptFileName);

				var path = Path.GetFileName(drarotixOutbound.FptFileName);

				using (var fileStream = File.OpenRead(drarotixOutbound.LocalFileName))
				{
					sFtp.UploadFile(fileStream, drarotixOutbound.FptFileName.Replace(path, $"PARSED/{path}"));
				}

				sFtp.Disconnect();
			}
		}

		/// <summary>
		/// A deposit counts as linked when it has an undeleted "IDDELMA" field on the Deposits
		/// table with a value that is not empty. The field's RecordId is the deposit id.
		/// </summary>
		public static List<int> GetDepositIds()
		{
			using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				return (from x in dbContext.AdditionalFields
						where x.AdditionalFieldDefinition.Name == "IDDELMA" &&
							  x.AdditionalFieldDefinition.Table.Name == "Deposits" &&
							  x.Value != null &&
							  x.Value != "" &&
							  !x.IsDeleted
						select x.RecordId).ToList();
			}
		}

		public static async Task<List<int>> GetDepositIds(ErpDatabaseContainer dbContext)
		{
			return await (from x in dbContext.AdditionalFields
						  where x.AdditionalFieldDefinition.Name == "IDDELMA" &&
							    x.AdditionalFieldDefinition.Table.Name == "Deposits" &&
							    x.Value != null &&
							    x.Value != "" &&
								!x.IsDeleted
						  select x.RecordId).ToListAsync();
		}

		/// <summary>
		/// Returns null when the deposit has no such field. Unlike the list queries, it does not
		/// filter out empty values, so callers test the result with IsNullOrEmpty.
		/// </summary>
		public static string GetDepositCode(ErpDatabaseContainer dbContext, int depositId)
		{
			return (from x in dbContext.AdditionalFields
					where x.RecordId == depositId &&
					      x.AdditionalFieldDefinition.Name == "IDDELMA" &&
						  x.AdditionalFieldDefinition.Table.Name == "Deposits" &&
						  !x.IsDeleted
					select x.Value).FirstOrDefault();
		}

		public static async Task<List<string>> GetDepositCodes(ErpDatabaseContainer dbContext)
		{

			return await (from x in dbContext.AdditionalFields
						  where x.AdditionalFieldDefinition.Name == "IDDELMA" &&
							    x.AdditionalFieldDefinition.Table.Name == "Deposits" &&
								x.Value != null &&
								x.Value != "" &&
							    !x.IsDeleted
						 select x.Value).ToListAsync();
		}

		public static async Task<List<string>> GetDepositCodes()
		{
			using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				return await (from x in dbContext.AdditionalFields
							  where x.AdditionalFieldDefinition.Name == "IDDELMA" &&
								    x.AdditionalFieldDefinition.Table.Name == "Deposits" &&
									x.Value != null && 
									x.Value != "" &&
								    !x.IsDeleted
							  select x.Value).ToListAsync();
			}

		}

		/// <summary>
		/// The interface counts as usable only when the enabled flag is set and the user, password,
		/// server and attachment path are all non-empty.
		/// </summary>
		public static bool CanConnectToDrarotix()
		{
			if (!IsConnected)
			{
				return false;
			}
			if (string.IsNullOrEmpty(FTPUser))
			{
				return false;
			}
			if (string.IsNullOrEmpty(FTPPassword))
			{
				return false;
			}
			if (string.IsNullOrEmpty(FTPServer))
			{
				return false;
			}

			if (string.IsNullOrEmpty(AttachmentPath))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Any failure, including a disabled interface, becomes a management error notification
		/// with the transaction id, the current user and the exception message. The caller's await
		/// therefore never throws.
		/// </summary>
		public static async Task TrySendTransferToDrarotix(int productTransactionId)
		{
			try
			{
				await SendTransferToDrarotix(productTransactionId);
			}
			catch (Exception ex)
			{
				NotificationManager.SendNotification(NotificationArea.Management, 
													 NotificationType.Error, 
													 $"Drarotix Interface: {productTransactionId}", 
													 $"User: {SessionHandler.CurrentSession.UserId} - Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Throws when the interface is disabled. It returns without sending when the transaction
		/// has no holder deposit, or when that deposit has no code.
		/// </summary>
		public static async Task SendTransferToDrarotix(int productTransactionId)
		{
			if (!CanConnectToDrarotix())
			{
				throw new Exception("Drarotix Interface not enabled");
			}
			
			using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				dbContext.Configuration.LazyLoadingEnabled = true;

				var transaction = await dbContext.ProductTransactions
					.Where(x => x.Id == productTransactionId)
					.AsNoTracking()
					.FirstAsync();

				if (transaction == null)
				{
					throw new Exception("Drarotix: Cannot find tranasction");
				}

				if (transaction.HolderDepositId.IsNullOrZero())
				{
					return;
				}

				var depositCode = GetDepositCode(dbContext, transaction.HolderDepositId.Value);

				if (string.IsNullOrEmpty(depositCode))
				{
					return;
				}

				// Write returns the order file path, the ids of the products it contains and the
				// deposit code. The article file for those products is uploaded first, so if its
				// upload throws, the order file is not sent.
				var slo20Of = await SLO20OF.SLO20OF.Write(dbContext, transaction);
				var art = await Articles.Article.Write(slo20Of.Item2);
				UploadFile(slo20Of.Item3, "Article", art);
				UploadFile(slo20Of.Item3, "SLO20OF", slo20Of.Item1);
			}
		}

		/// <summary>
		/// Unlike the transfer path, this method returns quietly when the interface is disabled,
		/// and it catches and reports its own failures.
		/// </summary>
		public static async Task SendTripPlanningToDrarotix(int tripId)
		{
			try
			{
				if (!CanConnectToDrarotix())
				{
					return;
				}

				using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
				{
					dbContext.Configuration.LazyLoadingEnabled = true;

					var trip = await dbContext.Trips
						.Where(x => x.Id == tripId)
						.AsNoTracking()
						.FirstAsync();

					if (trip == null)
					{
						return;
					}

					var depositIds = await GetDepositIds(dbContext);
					// The trip file is sent only if at least one undeleted row belongs to a linked
					// deposit. The filtered rows are used only for this check.
					var tripRows = trip.TripRows
						.Where(x => !x.IsDeleted && depositIds.Contains(x.DepositId))
						.ToList();

					if (!tripRows.Any())
					{
						return;
					}

					var slo20Oc = await SLO20OC.SLO20OC.Write(dbContext, trip);
					UploadFile(slo20Oc.Item2, "SLO20OC", slo20Oc.Item1);
				}
			}
			catch (Exception ex)
			{
				NotificationManager.SendNotification(NotificationArea.Management, 
													 NotificationType.Error, 
													 $"Drarotix Interface: {tripId}", 
													 $"User: {SessionHandler.CurrentSession.UserId} - Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Each returned tuple carries its own open database context, which this method does not
		/// dispose, so the caller owns it and must keep it for saving the transaction.
		/// </summary>
		public static async Task<List<(ErpDatabaseContainer dbContext, ProductTransaction pt, DrarotixOutbound drarotixOutbound)>> GetDelmasProductTransactions(int transactionTypeId, CancellationToken cancellationToken)
		{
			var files = new List<(string ftpPath, string localPath)>();
			var productTransactions = new List<(ErpDatabaseContainer dbContext, ProductTransaction pt, DrarotixOutbound drarotixOutbound)>();

			// A new SFTP session is opened for each deposit code, and the files from every deposit
			// are downloaded into one local SLO20OCC folder.
			foreach (var depositCode in await GetDepositCodes())
			{
				var ftpFolder = _getFtpPath(depositCode, "SLO20OCC");
				var localFolder = Path.Combine(AttachmentPath, "SLO20OCC");

				using (var sFtp = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
				{
					sFtp.TrustOnly(FTPHostKey);
					sFtp.Connect();

					var ftpFiles = sFtp.ListDirectory(ftpFolder)
						.Select(x => x.FullName)
						.ToList()
						.Where(x => Path.GetExtension(x) != string.Empty)
						.ToList();

					foreach (var ftpFile in ftpFiles)
					{
						using (Stream fileStream = File.Create(Path.Combine(localFolder, Path.GetFileName(ftpFile))))
						{
							sFtp.DownloadFile(ftpFile, fileStream);
							files.Add((ftpFile, Path.Combine(localFolder, Path.GetFileName(ftpFile))));
						}
					}

					sFtp.Disconnect();
				}
			}

			foreach (var file in files)
			{
				var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
				var slo20Occc = await SLO20OCC.SLO20OCC.Parse(file.localPath, transactionTypeId, dbContext);
				// Both paths are stored on the outbound record so that MoveFileToParsed can later
				// find the remote file and re-upload the local copy.
				slo20Occc.Item2.FptFileName = file.ftpPath;
				slo20Occc.Item2.LocalFileName = file.localPath;
				productTransactions.Add((dbContext, slo20Occc.Item1, slo20Occc.Item2));
			}

			return productTransactions;
		}
	}
}
