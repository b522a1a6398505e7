/*
 * Reads ink status rows for one production routing step from the external ZENRORIX database. The
 * step's order document number, row number and machine code are first read from the ERP database.
 * They become a barcode and a machine code, which are passed over OLE DB to the
 * GetZENRORIX_InkStatus function. Missing settings or a missing step throw ZENRORIXExceptions,
 * while any failure in the external query returns an empty list.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace CyroNor.ZENRORIX.Requests.OrderReturns
{
    public static class Helper
    {
        public static List<GetZENRORIX_InkStatusResult> GetZENRORIX_InkStatus(int productionOrderRowRoutingStatusId)
        {
            if (!CyroNorivityHelper.IsConnected)
            {
                throw new Requests.ZENRORIXExceptions("", "SERVIZIO NON ATTIVO");
            }

            if (string.IsNullOrWhiteSpace(CyroNorivityHelper.DBConnectionString))
            {
                throw new Requests.ZENRORIXExceptions("", "DBConnectionString NON PRESENTE");
            }

            var tempalteBarcode = string.Empty;
            var machineCode = string.Empty;

            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Only a non-deleted step with no father step matches, so a child step id is
                // reported the same way as an unknown id.
                var productionOrderRowRoutingStatus = dbContext.ProductionOrderRowRoutingStatus.Where(x => !x.IsDeleted && x.Id == productionOrderRowRoutingStatusId && x.FatherProductionOrderRowRoutingStatusId == null)
                    .Select(x => new
                    {
                        docunmber = x.ProductionOrderRow.Order.DocumentNumber,
                        rownumber = x.ProductionOrderRow.RowNumber,
                        machinecode = x.Machine.Code
                    }).FirstOrDefault();

                if (productionOrderRowRoutingStatus == null)
                {
                    throw new Requests.ZENRORIXExceptions("", "RIGA PRODUZIONE INESITENTE");
                }

                // The row number is shifted by one and padded to two digits: document 1234 with
                // row 4 gives 1234.05, and row 99 gives 1234.100, because the format pads but
                // never truncates.
                tempalteBarcode = string.Format("{0}.{1:00}", productionOrderRowRoutingStatus.docunmber, productionOrderRowRoutingStatus.rownumber + 1);
                machineCode = productionOrderRowRoutingStatus.machinecode;

            }

            var results = new List<GetZENRORIX_InkStatusResult>();

            try
            {
                using (var sqlConnection = new OleDbConnection(CyroNorivityHelper.DBConnectionString))
                {
                    using (var command = sqlConnection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM GetZENRORIX_InkStatus(?,?)";
                        command.CommandType = CommandType.Text;

                        // OLE DB binds ? placeholders by position, so the barcode must be added
                        // before the machine code.
                        command.Parameters.Add(new OleDbParameter() { OleDbType = OleDbType.VarChar, Value = tempalteBarcode });
                        command.Parameters.Add(new OleDbParameter() { OleDbType = OleDbType.VarChar, Value = machineCode });

                        sqlConnection.Open();

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var result = new GetZENRORIX_InkStatusResult();

                                // Columns are read by position: document number, ink code, then
                                // status. A null text column becomes an empty string, and a null
                                // status becomes ReadError, whose GetHashCode is its underlying
                                // value 3.
                                result.DocumentNumber = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                                result.InkCode = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                result.Status = reader.IsDBNull(2) ? CyroNor.ZENRORIX.CyroNorivityHelper.GetZENRORIX_InkStatusEnum.ReadError.GetHashCode() : reader.GetInt32(2);

                                results.Add(result);
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception)
            {
                return new List<GetZENRORIX_InkStatusResult>();
            }
        }
    }
}
