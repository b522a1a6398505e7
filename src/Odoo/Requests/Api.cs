/*
 * Reads and updates the staging table of order requests through plain ADO.NET, opening a new
 * connection from RoutesManager.ConnectionString on each call. GetOrders returns every unread
 * request; after OdooManager handles one, SetProcessed or SetNotProcessed writes the outcome to a
 * side table and sets IsRead to 1, so the request is not fetched again. Both Set methods catch any
 * error and report it only as false.
 */
using CyroNor.Odoo.Objects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;

namespace CyroNor.Odoo.Requests
{
    public class Api
    {
        /// <summary>
        /// Returns every request with IsRead = 0. A row that fails to parse, or any read error,
        /// stops the read and the error is passed to the caller.
        /// </summary>
        public static async Task<List<OdooOrderItem>> GetOrders()
        {
            // There is no ORDER BY, so the server decides the order in which requests are handled.
            string query = "SELECT * FROM OrdersRequests WHERE IsRead = 0";
            List<OdooOrderItem> orders = new List<OdooOrderItem>();

            using (SqlConnection connection = new SqlConnection(RoutesManager.ConnectionString))
            {
                SqlCommand command = new SqlCommand(query, connection);
                connection.Open();

                SqlDataReader reader = await command.ExecuteReaderAsync();
                try
                {
                    // Any read or parse error goes to the caller, so an empty list means no
                    // pending work.
                    while (await reader.ReadAsync())
                    {
                        // CustomerCode is stored as text and parsed with int.Parse, so a
                        // non-numeric code throws FormatException. The three tolerance columns may
                        // be NULL and stay null, a NULL OrderType becomes 0, and a NULL in any
                        // other column makes its typed getter throw.
                        orders.Add(new OdooOrderItem()
                        {
                            Id = reader.GetInt32(reader.GetOrdinal("Id")),

                            CustomerCode = int.Parse(reader.GetString(reader.GetOrdinal("CustomerCode"))),
                            ProductCode = reader.GetString(reader.GetOrdinal("ProductCode")),
                            CurrencyCode = reader.GetString(reader.GetOrdinal("CurrencyCode")),
                            Price = reader.GetDecimal(reader.GetOrdinal("Price")),

                            Quantity = reader.GetInt32(reader.GetOrdinal("Quantity")),
                            ShippingDate = reader.GetDateTime(reader.GetOrdinal("ShippingDate")),
                            toProduce = reader.GetInt32(reader.GetOrdinal("toProduce")),
                            DestinationId = reader.GetInt32(reader.GetOrdinal("DestinationId")),
                            UnderTolerancePercent = !reader.IsDBNull(reader.GetOrdinal("UnderTolerancePercent")) ? (int?)reader.GetInt32(reader.GetOrdinal("UnderTolerancePercent")) : null,
                            OverTolerancePercent = !reader.IsDBNull(reader.GetOrdinal("OverTolerancePercent")) ? (int?)reader.GetInt32(reader.GetOrdinal("OverTolerancePercent")) : null,
                            ToleranceType = !reader.IsDBNull(reader.GetOrdinal("ToleranceType")) ? (int?)reader.GetInt32(reader.GetOrdinal("ToleranceType")) : null,
                            OrderType = reader.IsDBNull(reader.GetOrdinal("OrderType")) ? 0 : reader.GetInt32(reader.GetOrdinal("OrderType")),
                        });
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            return orders;
        }

        /// <summary>
        /// Records a failure: stores the message in OrdersRequestsErrors, then marks the request
        /// read but not processed.
        /// </summary>
        public static async Task<bool> SetNotProcessed(int orderRequestId, string message)
        {
            try
            {
                using (SqlConnection openCon = new SqlConnection(RoutesManager.ConnectionString))
                {
                    openCon.Open();

                    string insert = $"INSERT INTO OrdersRequestsErrors (OrderRequestId, Message) VALUES (@orderRequestId, @message)";
                    using (SqlCommand insertCommand = new SqlCommand(insert))
                    {
                        insertCommand.Connection = openCon;
                        insertCommand.Parameters.Add("@orderRequestId", System.Data.SqlDbType.Int).Value = orderRequestId;
                        // The parameter is sized to 50 characters, and ADO.NET sends at most that
                        // many, so a longer joined message is cut off.
                        insertCommand.Parameters.Add("@message", System.Data.SqlDbType.VarChar, 50).Value = message;

                        await insertCommand.ExecuteNonQueryAsync();
                    }

                    // The insert and this update run separately, so if the update fails the error
                    // row stays written while the request remains unread and comes back in the
                    // next GetOrders.
                    string update = $"UPDATE OrdersRequests SET IsRead = 1, IsProcessed = 0 WHERE Id = @orderRequestId";
                    using (SqlCommand updateCommand = new SqlCommand(update))
                    {
                        updateCommand.Connection = openCon;
                        updateCommand.Parameters.Add("@orderRequestId", System.Data.SqlDbType.Int).Value = orderRequestId;

                        await updateCommand.ExecuteNonQueryAsync();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Records a success with the new ids and a display name, then marks the request read and
        /// processed.
        /// </summary>
        public static async Task<bool> SetProcessed(int orderItemId, global::ERP.Database.Order insertedOrder, global::ERP.Database.ProductionOrderRow insertedProductionOrderRow, global::ERP.Database.SalesOrderRow insertedSalesOrderRow)
        {
            try
            {
                // The name is the document number, a dot and the row number plus one in two
                // digits, using the production row when there is one; both builders set RowNumber
                // 0, so "OC000042" becomes "OC000042.01".
                var insertedOrderFullName = insertedProductionOrderRow != null ? $"{insertedOrder.DocumentNumber}.{insertedProductionOrderRow.RowNumber + 1:00}" : $"{insertedOrder.DocumentNumber}.{insertedSalesOrderRow.RowNumber + 1:00}";

                using (SqlConnection openCon = new SqlConnection(RoutesManager.ConnectionString))
                {
                    openCon.Open();

                    string insert = $"INSERT INTO OrdersRequestsProcessed (OrderRequestId, InsertedOrderId, InsertedProductionOrderRowId, InsertedSalesOrderRowId, InsertedOrderFullName) VALUES (@orderRequestId, @insertedOrderId, @insertedProductionOrderRowId, @insertedSalesOrderRowId, @insertedOrderFullName)";
                    using (SqlCommand insertCommand = new SqlCommand(insert))
                    {
                        insertCommand.Connection = openCon;
                        insertCommand.Parameters.Add("@orderRequestId", System.Data.SqlDbType.Int).Value = orderItemId;
                        insertCommand.Parameters.Add("@insertedOrderId", System.Data.SqlDbType.Int).Value = insertedOrder.Id;
                        // A row that was not built is stored as id 0.
                        insertCommand.Parameters.Add("@insertedProductionOrderRowId", System.Data.SqlDbType.Int).Value = insertedProductionOrderRow?.Id ?? 0;
                        insertCommand.Parameters.Add("@insertedSalesOrderRowId", System.Data.SqlDbType.Int).Value = insertedSalesOrderRow?.Id ?? 0;
                        insertCommand.Parameters.Add("@insertedOrderFullName", System.Data.SqlDbType.VarChar, 100).Value = insertedOrderFullName;

                        await insertCommand.ExecuteNonQueryAsync();
                    }

                    // Setting IsRead keeps the request out of later GetOrders results.
                    string update = $"UPDATE OrdersRequests SET IsRead = 1, IsProcessed = 1 WHERE Id = @orderItemId";
                    using (SqlCommand updateCommand = new SqlCommand(update))
                    {
                        updateCommand.Connection = openCon;
                        updateCommand.Parameters.Add("@orderItemId", System.Data.SqlDbType.Int).Value = orderItemId;

                        await updateCommand.ExecuteNonQueryAsync();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
