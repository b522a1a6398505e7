/*
 * Reads an XML transfer file into a DRDataTransferOut, hands each of its non-null sections to that
 * section's processor, and gathers every item that ends up with errors into a second
 * DRDataTransferOut used as a report. For each section the whole array is first checked with the
 * processor's CanProcess, then its items are processed one by one in array order, each with its
 * own database context built from ConnectionStringsManager.SelectedConnectionString. The error
 * filter reads each item's Errors only after processing, so problems found by a processor must be
 * recorded on the item itself to appear in the report. If any item has errors, the report is
 * written to the temp directory and its path is returned with a flag that is true when at least
 * one error is a database error; otherwise the result is (false, null).
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

using CyroNor.VelbeNor.Out.Classes;

using ERP.Database;
using ERP.Domain.DatabaseContextManager;

using ZetaLongPaths;

namespace CyroNor.VelbeNor.Out.Processors
{
	public static class ProcessorsManager
	{
		// Ritorna il percorso del report degli errori
		public static async Task<(bool, string)> Process(string filePath)
		{
			// Deserialization runs before any database work, so a malformed file throws here and
			// nothing is processed. Only the file name part of the path is passed on, to name the
			// report and for the processors that take it.
			return await _parseDrDataTransferOut(_parseFile(filePath), ZlpPathHelper.GetFileNameFromFilePath(filePath));
		}

		private static DRDataTransferOut _parseFile(string filePath)
		{
			// Deserialize xml
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(DRDataTransferOut));
			using (StreamReader fileStreamReader = new StreamReader(filePath))
			{
				// XmlSerializer.Deserialize throws InvalidOperationException when the content does
				// not match DRDataTransferOut.
				DRDataTransferOut retVal = (DRDataTransferOut)xmlSerializer.Deserialize(fileStreamReader);
				fileStreamReader.Close();
				return retVal;
			}
		}

		private static async Task<(bool, string)> _parseDrDataTransferOut(DRDataTransferOut drDataTransferOut, string fileName)
		{
			// Every section of the report starts as null and is set only for sections present in
			// the input. A present section with no failing items becomes an empty array, while an
			// absent one stays null and is left out of the serialized report.
			DRDataTransferOut errorsReport = new DRDataTransferOut();

			bool hasErrors = false;				// Settato a true se esiste almeno un errore
			bool hasSaveChangesErrors = false;	// Settato a true se esiste almeno un errore relativo ad un problema nel salvataggio su DB

			// PalletStatus
			if (drDataTransferOut.PalletStatus != null)
			{
				await _parsePalletStatusList(drDataTransferOut.PalletStatus);
				// This runs after the await so it sees errors added during processing; it assumes
				// every item has a non-null Errors collection, since Any on null throws.
				errorsReport.PalletStatus = drDataTransferOut.PalletStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.PalletStatus.Any();
				// The flag becomes true as soon as one error on a reported item has IsDbError set,
				// and later sections cannot reset it because of the OR.
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.PalletStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// CombinationStatus
			if (drDataTransferOut.CombinationStatus != null)
			{
				// Only the combination, order and article processors receive the file name.
				await _parseCombinationStatusList(drDataTransferOut.CombinationStatus, fileName);
				errorsReport.CombinationStatus = drDataTransferOut.CombinationStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.CombinationStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.CombinationStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// RollStatus
			if (drDataTransferOut.RollStatus != null)
			{
				await _parseRollStatusList(drDataTransferOut.RollStatus);
				errorsReport.RollStatus = drDataTransferOut.RollStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.RollStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.RollStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// MachineLoad
			if (drDataTransferOut.MachineLoad != null)
			{
				await _parseMachineLoadList(drDataTransferOut.MachineLoad);
				errorsReport.MachineLoad = drDataTransferOut.MachineLoad.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.MachineLoad.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.MachineLoad.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// LoadingListStatus
			if (drDataTransferOut.LoadingListStatus != null)
			{
				await _parseLoadingListStatusList(drDataTransferOut.LoadingListStatus);
				errorsReport.LoadingListStatus = drDataTransferOut.LoadingListStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.LoadingListStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.LoadingListStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// OrderStatus
			if (drDataTransferOut.OrderStatus != null)
			{
				await _parseOrderStatusList(drDataTransferOut.OrderStatus, fileName);
				errorsReport.OrderStatus = drDataTransferOut.OrderStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.OrderStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.OrderStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// ArticleStatus
			if (drDataTransferOut.ArticleStatus != null)
			{
				await _parseArticleStatusList(drDataTransferOut.ArticleStatus, fileName);
				errorsReport.ArticleStatus = drDataTransferOut.ArticleStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.ArticleStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.ArticleStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// PalletPreparationStatus
			if (drDataTransferOut.PalletPreparationStatus != null)
			{
				await _parsePalletPreparationStatusList(drDataTransferOut.PalletPreparationStatus);
				errorsReport.PalletPreparationStatus = drDataTransferOut.PalletPreparationStatus.Where(x => x.Errors.Any()).ToArray();
				hasErrors = hasErrors || errorsReport.PalletPreparationStatus.Any();
				hasSaveChangesErrors = hasSaveChangesErrors || errorsReport.PalletPreparationStatus.Any(x => x.Errors.Any(y => y.IsDbError));
			}

			// Example: two RollStatus items with only validation errors give (false, reportPath);
			// one OrderStatus item with an IsDbError error gives (true, reportPath); no errors
			// anywhere gives (false, null), since default for string is null and no report file is
			// written.
			return hasErrors ? (hasSaveChangesErrors, _writeErrorsReport(errorsReport, fileName)) : (false, default);
		}

		private static async Task _parseCombinationStatusList(DRDataTransferOutCombinationStatus[] combinationStatusList, string fileName)
		{
			// CanProcess judges the whole array, so when it returns false no item of the section
			// is processed, yet the section is still filtered for errors afterwards.
			if (Processors.CombinationStatus.CombinationStatusProcessor.CanProcess(combinationStatusList))
				foreach (DRDataTransferOutCombinationStatus item in combinationStatusList)
					await _parseCombinationStatus(item, fileName);
		}

		private static async Task<bool> _parseCombinationStatus(DRDataTransferOutCombinationStatus combinationStatus, string fileName)
		{
			// A new context per item, disposed as soon as the item is done, so entities tracked
			// while processing one item are not carried into the next.
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.CombinationStatus.CombinationStatusProcessor.Process(dbContext, combinationStatus, fileName);
		}

		private static async Task _parsePalletStatusList(DRDataTransferOutPalletStatus[] palletStatusList)
		{
			if (Processors.PalletStatus.PalletStatusProcessor.CanProcess(palletStatusList))
				foreach (DRDataTransferOutPalletStatus item in palletStatusList)
					await _parsePalletStatus(item);
		}

		private static async Task<bool> _parsePalletStatus(DRDataTransferOutPalletStatus palletStatus)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.PalletStatus.PalletStatusProcessor.Process(dbContext, palletStatus);
		}

		private static async Task _parseRollStatusList(DRDataTransferOutRollStatus[] rollStatusList)
		{
			if (Processors.RollStatus.RollStatusProcessor.CanProcess(rollStatusList))
				foreach (DRDataTransferOutRollStatus item in rollStatusList)
					await _parseRollStatus(item);
		}

		private static async Task<bool> _parseRollStatus(DRDataTransferOutRollStatus rollStatus)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.RollStatus.RollStatusProcessor.Process(dbContext, rollStatus);
		}

		private static async Task _parseMachineLoadList(DRDataTransferOutMachineLoad[] machineLoadList)
		{
			if (Processors.MachineLoad.MachineLoadProcessor.CanProcess(machineLoadList))
				foreach (DRDataTransferOutMachineLoad item in machineLoadList)
					await _parseMachineLoad(item);
		}

		private static async Task<bool> _parseMachineLoad(DRDataTransferOutMachineLoad machineLoad)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.MachineLoad.MachineLoadProcessor.Process(dbContext, machineLoad);
		}

		private static async Task _parseLoadingListStatusList(DRDataTransferOutLoadingListStatus[] loadingListStatusList)
		{
			if (Processors.LoadingListStatus.LoadingListStatusProcessor.CanProcess(loadingListStatusList))
				foreach (DRDataTransferOutLoadingListStatus item in loadingListStatusList)
					await _parseLoadingListStatus(item);
		}

		private static async Task<bool> _parseLoadingListStatus(DRDataTransferOutLoadingListStatus loadingListStatus)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.LoadingListStatus.LoadingListStatusProcessor.Process(dbContext, loadingListStatus);
		}

		private static async Task _parseOrderStatusList(DRDataTransferOutOrderStatus[] orderStatusList, string fileName)
		{
			if (Processors.OrderStatus.OrderStatusProcessor.CanProcess(orderStatusList))
				foreach (DRDataTransferOutOrderStatus item in orderStatusList)
					await _parseOrderStatus(item, fileName);
		}

		private static async Task<bool> _parseOrderStatus(DRDataTransferOutOrderStatus orderStatus, string fileName)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.OrderStatus.OrderStatusProcessor.Process(dbContext, orderStatus, fileName);
		}

		private static async Task _parseArticleStatusList(DRDataTransferOutArticleStatus[] articleStatusList, string fileName)
		{
			if (Processors.ArticleStatus.ArticleStatusProcessor.CanProcess(articleStatusList))
				foreach (DRDataTransferOutArticleStatus item in articleStatusList)
					await _parseArticleStatus(item, fileName);
		}

		private static async Task<bool> _parseArticleStatus(DRDataTransferOutArticleStatus articleStatus, string fileName)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.ArticleStatus.ArticleStatusProcessor.Process(dbContext, articleStatus, fileName);
		}

		private static async Task _parsePalletPreparationStatusList(CustomDRDataTransferOutPalletPreparationStatus[] palletStatusList)
		{
			// This section uses the processor from the Custom namespace and the Custom item type,
			// but follows the same check-then-process pattern as the others.
			if (Processors.Custom.PalletPreparationStatus.PalletPreparationStatusProcessor.CanProcess(palletStatusList))
				foreach (CustomDRDataTransferOutPalletPreparationStatus item in palletStatusList)
					await _parsePalletPreparationStatus(item);
		}

		private static async Task<bool> _parsePalletPreparationStatus(CustomDRDataTransferOutPalletPreparationStatus palletStatus)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
				return await Processors.Custom.PalletPreparationStatus.PalletPreparationStatusProcessor.Process(dbContext, palletStatus);
		}

		private static string _writeErrorsReport(DRDataTransferOut drDataTransferOut, string fileName)
		{
			// Serialize xml
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(DRDataTransferOut));
			// The report is named after the input file with ".dyna-processed" appended, e.g.
			// "orders.xml" becomes "orders.xml.dyna-processed" in the temp directory. File.Create
			// overwrites an existing file, so reprocessing a file with the same name replaces the
			// earlier report.
			string filePath = Path.Combine(Path.GetTempPath(), fileName + ".dyna-processed");
			using (FileStream fileStreamWriter = File.Create(filePath))
			{
				// The report uses the same DRDataTransferOut type as the input, so it can be read
				// back with _parseFile.
				xmlSerializer.Serialize(fileStreamWriter, drDataTransferOut);
				fileStreamWriter.Close();
				return filePath;
			}
		}
	}
}
