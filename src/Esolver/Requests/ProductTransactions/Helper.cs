/*
 * Exports one product transaction as a semicolon-separated file. SyncPendingTransaction opens a
 * database context, reads two result sets through table functions keyed by the transaction id, and
 * passes them to _generateCsv. The TES rows are written first and the RIG rows after them, into a
 * file that is built in the temp folder and then copied to Path and, when it is set, to
 * BackupPath. Any failure is rethrown as an EsolverExceptions that carries only the original
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ERP.Domain.Components;
using ERP.Database;
using System.Data;
using System.Data.Entity.Validation;
using System.Data.Common;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.Esolver.Requests.ProductTransactions
{
    public static class Helper
    {
        /// <summary>
        /// Both folders are read from settings on every access; an empty Path makes CheckRequest
        /// report ProductTransactions as disabled.
        /// </summary>
        public static string Path => AppSettings.GetValue("CyroNor.Esolver.Path");
        public static string BackupPath => AppSettings.GetValue("CyroNor.Esolver.BackupPath");

        
        public static async Task SyncPendingTransaction(int productTransactionId)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    var TES = _getDataTable(dbContext, "TES", productTransactionId);
                    var RIG = _getDataTable(dbContext, "RIG", productTransactionId);
                    _generateCsv(TES, RIG, productTransactionId);
                }
                catch (Exception ex)
                {
                    throw new EsolverExceptions("Error on executing Esolver_WriteProductTransaction", ex.Message);
                }
            }
        }

        private static DataTable _getDataTable(ErpDatabaseContainer dbContext, string rowType, int productTransactionId)
        {
            var dataTable = new DataTable(rowType);
            // Opens the connection only when it is not already open, and afterwards closes it only
            // in that case, so a connection the context already holds open is left as it was.
            var clossed = dbContext.Database.Connection.State != ConnectionState.Open;
            if (clossed)
                dbContext.Database.Connection.Open();
            try
            {
                using (DbCommand command = dbContext.Database.Connection.CreateCommand())
                {
                    // rowType becomes part of the function name, so "TES" gives
                    // dbo.ESOLVER_GetTES(@p0); the id itself is passed as a parameter.
                    command.CommandText = $"SELECT * FROM dbo.ESOLVER_Get{rowType}(@p0)";
                    command.CommandType = CommandType.Text;
                    var param = command.CreateParameter();
                    param.ParameterName = "@p0";
                    param.Value = productTransactionId;
                    command.Parameters.Add(param);
                    // When the context has a transaction in progress, the command has to join it:
                    // providers such as SqlClient refuse to run a command on a connection with an
                    // open transaction unless the command's Transaction is set.
                    var transaction = dbContext.Database.CurrentTransaction;
                    if (transaction != null)
                    {
                        command.Transaction = transaction.UnderlyingTransaction;
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        dataTable.Load(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error on executing ESOLVER_Get{rowType}: " + ex.Message);
            }

            if (clossed)
                dbContext.Database.Connection.Close();
            return dataTable;
        }

        private static void _generateCsv(DataTable TES, DataTable RIG, int productTransactionId)
        {

            try
            {
                // For transaction 42 the name is "42_" followed by the 14-digit local timestamp
                // and ".csv", so two exports of the same id within one second get the same name.
                var fileName = $"{productTransactionId}_{DateTime.Now:yyyyMMddHHmmss}.csv";
                var templateFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(),fileName);
                // false overwrites an existing temp file of that name, and UTF8Encoding(true)
                // writes a byte order mark at the start.
                using (StreamWriter streamWriter = new StreamWriter(templateFile, false, new UTF8Encoding(true)))
                {
                    _writeCsvFromDataTable(streamWriter, TES);
                    _writeCsvFromDataTable(streamWriter, RIG);
                }

                // File.Copy without the overwrite flag throws if the destination already has this
                // name; the temp file is deleted only after both copies succeed.
                File.Copy(templateFile, System.IO.Path.Combine(Path, fileName));

                if(!string.IsNullOrEmpty(BackupPath))
                    File.Copy(templateFile, System.IO.Path.Combine(BackupPath, fileName));

                File.Delete(templateFile);
            }
            catch (Exception ex)
            {
                throw new Exception("Error on executing _generateCsv: " + ex.Message);
            }
        }

        private static void _writeCsvFromDataTable(StreamWriter streamWriter, DataTable dataTabe)
        {
            foreach (var row in dataTabe.Rows)
            {
                var line = new List<string>();
                foreach (var item in (row as DataRow).ItemArray)
                {
                    // A null value becomes an empty field; each row becomes one line of fields
                    // joined by ';', and no header line is written.
                    line.Add(item?.ToString() ?? string.Empty);
                }
                streamWriter.WriteLine(string.Join(";", line));
            }
        }
    }
}
