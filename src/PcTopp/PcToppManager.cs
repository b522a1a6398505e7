/*
 * Links the ERP with PcTopp in both directions. For export, CreateFile reduces production order
 * row ids to one row per job number and has OTDATA build a file for each one, returning a single
 * success flag. For import, Process parses an order-status file and passes each status to
 * OrderStatusProcessor with its own database context. It then writes the statuses that carry
 * errors to an XML report in the temp folder and returns that path, or null when none have errors.
 * IsReady reports whether the connected setting is on and an output path is set.
 */
using CyroNor.PcTopp.Transfers.OTDATA;
using CyroNor.VelbeNor.Out.Classes;
using CyroNor.VelbeNor.Out.Processors.OrderStatus;
using CyroNor.PcTopp.Transfers.OrderStatus;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ZetaLongPaths;

namespace CyroNor.PcTopp
{
    public class PcToppManager
    {
        /// <summary>
        /// Indica si el connector está activado
        /// </summary>
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.PcTopp.IsConnected");

        /// <summary>
        /// Devuelve la ruta de salida de los ficheros a generar para PcTopp
        /// </summary>
        public static string OutPath => AppSettings.GetValue("CyroNor.PcTopp.OutPath");
                        
        /// <summary>
        /// Comprueba si el conector está preparado para trabajar. Se comprueba si está conectado y que hay configurada una ruta de salida.
        /// </summary>
        public static bool IsReady()
        {
            // A path made only of whitespace counts as not set.
            return IsConnected && (!string.IsNullOrWhiteSpace(OutPath));
        }

        /// <summary>
        /// Crea los mensajes de los ficheros necesarios a generar para importar datos en PcTopp
        /// </summary>
        /// <param name="productionOrdersId">Ids de las filas de órdenes de producción a transferir</param>
        /// <returns></returns>
        public static bool CreateFile(List<int> productionOrdersId, OTDATA.OTDATA_Actions action)
        {
            // A single context serves both the row lookup and every ParseAndCreateFile call, and
            // it is disposed once the loop ends.
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    // The first failure stops the loop, and files already created for earlier ids
                    // are left in place. Any exception, including one from the lookup, is turned
                    // into false.
                    foreach (var id in _getRowsToConvert(productionOrdersId, dbContext))
                    {
                        if (!OTDATA.ParseAndCreateFile(id, action, dbContext))
                        {
                            throw new Exception("Error ParseAndCreateFile");
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A single id is returned without checking the database. Otherwise, ids with no matching
        /// row are dropped and only the lowest Id of each JobNumber is kept. For example, ids 5, 7
        /// and 9, where 5 and 9 share a job, give [5, 7]. An empty list gives an empty result, so
        /// CreateFile returns true without creating anything.
        /// </summary>
        private static List<int> _getRowsToConvert(List<int> ids, ErpDatabaseContainer dbContext)
        {
            if (ids.Count == 1)
            {
                return ids;
            }

            var rows = dbContext.ProductionOrderRows.Where(x => ids.Contains(x.Id)).ToList();
            var filteredIds = new List<int>();

            if (rows.Any())
            {
                foreach (var group in rows.OrderBy(x => x.Id).GroupBy(x => x.JobNumber))
                {
                    filteredIds.Add(group.First().Id);
                }
            }
            return filteredIds;
        }

        public static async Task<string> Process(string filePath)
        {
            var drDataTransferOut = await OrderStatusGen.ParseAndImportFile(filePath);

            var errorsReport = new DRDataTransferOut();

            await _parseOrderStatusList(drDataTransferOut.OrderStatus, filePath);

            // Errors are read only after processing has run, so anything recorded on these same
            // objects during processing is included.
            errorsReport.OrderStatus = drDataTransferOut.OrderStatus.Where(x => x.Errors.Any()).ToArray();
            if (errorsReport.OrderStatus.Any())
            {
                return _writeErrorsReport(errorsReport, ZlpPathHelper.GetFileNameFromFilePath(filePath));
            }
            return null;
        }

        private static async Task _parseOrderStatusList(DRDataTransferOutOrderStatus[] orderStatusList, string fileName)
        {
            // When CanProcess rejects the list, no status is processed, but Process still builds
            // the error report.
            if (OrderStatusProcessor.CanProcess(orderStatusList))
            {
                foreach (var orderStatus in orderStatusList)
                {
                    await _parseOrderStatus(orderStatus, fileName);
                }
            }
        }

        private static async Task<bool> _parseOrderStatus(DRDataTransferOutOrderStatus orderStatus, string fileName)
        {
            // Each status gets a fresh context that is disposed after its call, and statuses are
            // awaited one at a time.
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                return await OrderStatusProcessor.Process(dbContext, orderStatus, fileName);
        }

        private static string _writeErrorsReport(DRDataTransferOut drDataTransferOut, string fileName)
        {
            var serializer = new XmlSerializer(typeof(DRDataTransferOut));
            // The timestamp only goes down to seconds, so two reports for the same file name
            // within one second share a path, and File.Create overwrites the first.
            var filePath = Path.Combine(Path.GetTempPath(), "OrderStatusGen_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + "_" + fileName + ".dyna-processed");
            var fs = File.Create(filePath);
            serializer.Serialize(fs, drDataTransferOut);
            fs.Close();
            return filePath;
        }
    }
}
