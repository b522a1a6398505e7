using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Data.SqlClient;
using CyroNor.PMOne.Objects;

namespace CyroNor.PMOne.Requests
{
    /// <summary>
    /// Reads rolls from two plant import databases and flags each as read by its Sscc, one table
    /// per database, with no shared state between calls.
    /// </summary>
    public class Api
    {
        /// <summary>
        /// Obtiene todos los Rolls que no han sido leidos.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<RollsWind>> GetRolls()
        {
            // Only rows still flagged IsRead = 0 are returned, so a roll keeps reappearing on
            // every call until ReadRoll marks it.
            string sqlQuery = "SELECT * FROM PMOne_RollsImport WHERE IsRead = 0";

            List<RollsWind> rolls = new List<RollsWind>();

            // The connection is disposed at the end of this block, after the reader is closed in
            // the finally below.
            using (var connection = new SqlConnection(RoutesManager.ConnectionString))
            {
                SqlCommand command = new SqlCommand(sqlQuery, connection);
                connection.Open();

                // The reader is created outside the try, so a failure while executing the query
                // propagates to the caller instead of yielding an empty list.
                SqlDataReader reader = await command.ExecuteReaderAsync();
                
                // Any exception while reading is swallowed, so the caller gets the rolls read
                // before the failure and cannot tell a partial list from a complete one.
                try
                {
                    while (await reader.ReadAsync())
                    {
                        // Obtener los valores para cada campo
                        string machineCode = reader.GetString(reader.GetOrdinal("MachineCode"));
                        // GetString and GetDateTime throw on a database NULL, which stops the loop
                        // at that row through the empty catch below.
                        string supplierCode = reader.GetString(reader.GetOrdinal("SupplierCode"));
                        string depositCode = reader.GetString(reader.GetOrdinal("DepositCode"));
                        string transactionTypeCode = reader.GetString(reader.GetOrdinal("TransactionTypeCode"));
                        string documentNumber = reader.GetString(reader.GetOrdinal("DocumentNumber"));
                        DateTime documentDate = reader.GetDateTime(reader.GetOrdinal("DocumentDate"));
                        string sscc = reader.GetString(reader.GetOrdinal("Sscc"));
                        string barcode = reader.GetString(reader.GetOrdinal("Barcode"));
                        string externalReference = reader.GetString(reader.GetOrdinal("ExternalReference"));
                        DateTime productionDateTime = reader.GetDateTime(reader.GetOrdinal("ProductionDateTime"));
                        string paperTypeCode = reader.GetString(reader.GetOrdinal("PaperTypeCode"));
                        // GetInt32 requires the column to be a SQL int; a NULL or a different
                        // numeric type throws here just the same.
                        int grammage = reader.GetInt32(reader.GetOrdinal("Grammage"));
                        int width = reader.GetInt32(reader.GetOrdinal("Width"));
                        int linearMeters = reader.GetInt32(reader.GetOrdinal("LinearMeters"));
                        int quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                        int productId = reader.GetInt32(reader.GetOrdinal("ProductId"));
                        int productionOrderRowId = reader.GetInt32(reader.GetOrdinal("ProductionOrderRowId"));

                        // Crear el objeto y añadir a la lista
                        rolls.Add(new RollsWind
                        {
                            MachineCode = machineCode,
                            SupplierCode = supplierCode,
                            DepositCode = depositCode,
                            TransactionTypeCode = transactionTypeCode,
                            DocumentNumber = documentNumber,
                            DocumentDate = documentDate,
                            Sscc = sscc,
                            Barcode = barcode,
                            ExternalReference = externalReference,
                            ProductionDateTime = productionDateTime,
                            PaperTypeCode = paperTypeCode,
                            Grammage = grammage,
                            Width = width,
                            LinearMeters = linearMeters,
                            Quantity = quantity,
                            ProductId = productId,
                            ProductionOrderRowId = productionOrderRowId
                        });
                    }
                }
                catch (Exception)
                {
                    
                }
                finally
                {
                    // Closing the reader before the connection is disposed releases the result set
                    // even when reading stopped early.
                    reader.Close();
                }
            }
            return rolls;
        }


        /// <summary>
        /// Marca el roll como leido.
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> ReadRoll(string sscc)
        {
            // Every failure, including a connection that cannot open, is reported only as false,
            // with the exception discarded.
            try
            {
                using (SqlConnection sc = new SqlConnection(RoutesManager.ConnectionString))
                {
                    using (SqlCommand cmd = sc.CreateCommand())
                    {
                        //We Open the connection
                        sc.Open();

                        //Query para actualizar el estado de Roll.
                        cmd.CommandText = "UPDATE PMOne_RollsImport SET IsRead = 1 WHERE Sscc = @Sscc";
                        // The value is sent as a parameter rather than concatenated, so the text
                        // of the Sscc never changes the statement.
                        cmd.Parameters.AddWithValue("@Sscc", sscc);

                        //We execute the query
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
                // True only means the statement ran; it is also returned when no row has that
                // Sscc, since the affected row count is ignored.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Obtiene todos los Rolls que no han sido leidos desde APIS. 
        /// </summary>
        /// <returns></returns>
        public static async Task<List<RollsWind>> APIS_GetRolls()
        {
            // Same contract as GetRolls, against the PM1_APIS_Rolls table on the APIS database; a
            // roll returns here until APIS_ReadRoll marks it.
            string sqlQuery = "SELECT * FROM PM1_APIS_Rolls WHERE IsRead = 0";

            List<RollsWind> rolls = new List<RollsWind>();

            using (var connection = new SqlConnection(RoutesManager.APIS_ConnectionString))
            {
                SqlCommand command = new SqlCommand(sqlQuery, connection);
                connection.Open();

                // As in GetRolls, an execution failure is not caught and reaches the caller.
                SqlDataReader reader = await command.ExecuteReaderAsync();

                // Read errors are swallowed, leaving a possibly partial list.
                try
                {
                    while (await reader.ReadAsync())
                    {
                        // Obtener los valores para cada campo
                        string machineCode = reader.GetString(reader.GetOrdinal("MachineCode"));
                        string supplierCode = reader.GetString(reader.GetOrdinal("SupplierCode"));
                        string depositCode = reader.GetString(reader.GetOrdinal("DepositCode"));
                        string transactionTypeCode = reader.GetString(reader.GetOrdinal("TransactionTypeCode"));
                        string documentNumber = reader.GetString(reader.GetOrdinal("DocumentNumber"));
                        DateTime documentDate = reader.GetDateTime(reader.GetOrdinal("DocumentDate"));
                        string sscc = reader.GetString(reader.GetOrdinal("Sscc"));
                        string barcode = reader.GetString(reader.GetOrdinal("Barcode"));
                        string externalReference = reader.GetString(reader.GetOrdinal("ExternalReference"));
                        DateTime productionDateTime = reader.GetDateTime(reader.GetOrdinal("ProductionDateTime"));
                        string paperTypeCode = reader.GetString(reader.GetOrdinal("PaperTypeCode"));
                        int grammage = reader.GetInt32(reader.GetOrdinal("Grammage"));
                        int width = reader.GetInt32(reader.GetOrdinal("Width"));
                        int linearMeters = reader.GetInt32(reader.GetOrdinal("LinearMeters"));
                        int quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                        int productId = reader.GetInt32(reader.GetOrdinal("ProductId"));
                        int productionOrderRowId = reader.GetInt32(reader.GetOrdinal("ProductionOrderRowId"));

                        // Crear el objeto y añadir a la lista
                        rolls.Add(new RollsWind
                        {
                            MachineCode = machineCode,
                            SupplierCode = supplierCode,
                            DepositCode = depositCode,
                            TransactionTypeCode = transactionTypeCode,
                            DocumentNumber = documentNumber,
                            DocumentDate = documentDate,
                            Sscc = sscc,
                            Barcode = barcode,
                            ExternalReference = externalReference,
                            ProductionDateTime = productionDateTime,
                            PaperTypeCode = paperTypeCode,
                            Grammage = grammage,
                            Width = width,
                            LinearMeters = linearMeters,
                            Quantity = quantity,
                            ProductId = productId,
                            ProductionOrderRowId = productionOrderRowId
                        });
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    reader.Close();
                }
            }
            return rolls;
        }


        /// <summary>
        /// Marca el roll como leido desde APIS.
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> APIS_ReadRoll(string sscc)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(RoutesManager.APIS_ConnectionString))
                {
                    using (SqlCommand cmd = sc.CreateCommand())
                    {
                        //We Open the connection
                        sc.Open();

                        //Query para actualizar el estado de Roll.
                        cmd.CommandText = "UPDATE PM1_APIS_Rolls SET IsRead = 1 WHERE Sscc = @Sscc";
                        cmd.Parameters.AddWithValue("@Sscc", sscc);

                        //We execute the query
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
                // True whenever the UPDATE executes, even if zero rows matched the Sscc.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
