/*
 * Pushes the ink needs of one production order to ZENRORIX. SendToZENRORIX loads the order rows
 * whose BOM routing uses Color materials. For each row it loads the Color reservations and passes
 * them to _sendToZENRORIX, which sums them by product. Each product total goes to _performQuery,
 * which runs the SendToZENRORIX stored procedure over a separate OLE DB connection. _performQuery
 * returns failures as text, and _sendToZENRORIX turns any non-empty text into a
 * ZENRORIXExceptions.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using System;
using System.Data.OleDb;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using ERP.Domain.ComboBoxItems;
using System.Data.Entity;

namespace CyroNor.ZENRORIX.Requests.OrderExchange
{
    /// <summary>
    /// Sends the ink (color) requirements of a production order to the ZENRORIX database through the
    /// SendToZENRORIX stored procedure.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Throws ZENRORIXExceptions when the service is not active or has no connection string,
        /// before any ERP data is read.
        /// </summary>
        public static async Task SendToZENRORIX(int orderId)
        {
            if (!CyroNorivityHelper.IsConnected)
                throw new ZENRORIXExceptions("", "SERVIZIO NON ATTIVO");

            if (string.IsNullOrWhiteSpace(CyroNorivityHelper.DBConnectionString))
                throw new ZENRORIXExceptions("", "DBConnectionString NON PRESENTE");

            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Loads only the rows whose product has a first non-deleted BOM with at least one
                // routing material of type Color. The includes pull in order, machine and routing
                // materials because _sendToZENRORIX reads them after this query.
                var productionOrderRows = await dbContext.ProductionOrderRows
                    .Include(nameof(ERP.Database.ProductionOrderRow.Order))
                    .Include($"{nameof(ERP.Database.ProductionOrderRow.Product)}.{nameof(ERP.Database.Product.Boms)}.{nameof(ERP.Database.Bom.BomComponents)}.BomRouting.Machine")
                    .Include($"{nameof(ERP.Database.ProductionOrderRow.Product)}.{nameof(ERP.Database.Product.Boms)}.{nameof(ERP.Database.Bom.BomComponents)}.BomRouting.BomRoutingMaterials")
                    .Where(x => !x.IsDeleted
                                && x.ProductionOrderId == orderId
                                && x.Product.Boms.FirstOrDefault(y => !y.IsDeleted).BomComponents.Any(y => !y.IsDeleted && y.BomRouting.BomRoutingMaterials.Any(z => !z.IsDeleted && z.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color))
                    ).ToListAsync();

                foreach (var productionOrderRow in productionOrderRows)
                {
                    // A second query for each order row loads its non-deleted Color reservations,
                    // including Product, because the grouping later reads its code and
                    // description.
                    var reservationRows = await dbContext.ReservationRows
                        .Include(nameof(ReservationRow.Product))
                        .Where(x => !x.IsDeleted
                            && x.ProductionOrderRowId == productionOrderRow.Id
                            && x.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color
                        ).ToListAsync();

                    // Rows without Color reservations send nothing.
                    if (reservationRows.Any())
                        await _sendToZENRORIX(reservationRows, productionOrderRow);
                }
            }
        }

        /// <summary>
        /// Sends one record per ink product, summing every reservation of that product on the row.
        /// The first failure throws, so records already sent for earlier products stay in ZENRORIX.
        /// </summary>
        private static async Task _sendToZENRORIX(List<ReservationRow> reservationRows, ProductionOrderRow productionOrderRow)
        {
            // Each group holds all reservations of one product, so one procedure call is made per
            // product per order row.
            foreach (var groupedReservationRow in reservationRows.GroupBy(x => x.ProductId))
            {
                // The row number is increased by 1 and padded to two digits, e.g. document 1234
                // with RowNumber 0 gives "1234.01" and RowNumber 11 gives "1234.12".
                var fullOrderNumber = string.Format("{0}.{1:00}", productionOrderRow.Order.DocumentNumber, productionOrderRow.RowNumber + 1);
                // Takes the machine code of the first routing in the first non-deleted BOM whose
                // non-deleted materials include this product; the result is null when none
                // matches.
                var machineCode = productionOrderRow.Product.Boms.FirstOrDefault(b => !b.IsDeleted).BomComponents.Where(x => !x.IsDeleted && x.BomRouting != null).ToList().Where(x => x.BomRouting.BomRoutingMaterials.Any(y => !y.IsDeleted && y.ProductId == groupedReservationRow.First().ProductId)).Select(x => x.BomRouting.Machine.Code).FirstOrDefault();

                // The quantity is the sum of MainQuantity over the group, e.g. reservations of 1.5
                // and 2 send 3.5, sent with status ToImport and the current time.
                var message = await _performQuery(fullOrderNumber, productionOrderRow.Order.Date, groupedReservationRow.First().Product.Code, groupedReservationRow.First().Product.Description1, groupedReservationRow.Sum(x => x.MainQuantity), machineCode, CyroNorivityHelper.SendToZENRORIXStatusEnum.ToImport, DateTime.Now);
                if (!string.IsNullOrWhiteSpace(message))
                    throw new ZENRORIXExceptions("", "IMPOSSIBILE SALVARE INFORMAZIONI SU ZENRORIX: " + message);
            }
        }

        /// <summary>
        /// Returns an empty string on success and the exception message on any failure, so callers
        /// check the text instead of catching exceptions.
        /// </summary>
        static async Task<string> _performQuery(string fullOrderNumber, DateTime orderDate, string inkCode, string inkDescription, decimal quantity, string machineCode, CyroNorivityHelper.SendToZENRORIXStatusEnum status, DateTime timeStamp)
        {
            try
            {
                using (OleDbConnection con = new OleDbConnection(CyroNorivityHelper.DBConnectionString))
                using (OleDbCommand cmd = con.CreateCommand())
                {
                    // The eight ? placeholders are bound by position, so the Add calls below must
                    // follow the order of the procedure's parameters.
                    cmd.CommandText = "EXEC SendToZENRORIX ?, ?, ?, ?, ?, ?, ?, ?";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.VarChar, Value = fullOrderNumber });
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.DBTimeStamp, Value = orderDate });
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.VarChar, Value = inkCode });
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.VarChar, Value = inkDescription });
                    // The quantity is multiplied by 1000 before sending, e.g. 3.5 is sent as 3500.
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.Decimal, Value = quantity * 1000 });
                    // A null machine code is sent as database null.
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.VarChar, Value = (object)machineCode ?? DBNull.Value });
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.Integer, Value = (int)status });
                    cmd.Parameters.Add(new OleDbParameter() { OleDbType = System.Data.OleDb.OleDbType.DBTimeStamp, Value = timeStamp });
                    // The connection opens only after all parameters are set, and both using
                    // blocks dispose the command and connection even when execution throws.
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
