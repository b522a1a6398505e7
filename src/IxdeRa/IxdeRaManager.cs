/*
 * Reads and writes the IxdeRa exchange tables over OLE DB, switched on and pointed at a database
 * by two AppSettings keys. Write_IN_Table picks a record-type parser to turn ERP rows into
 * IN_Table records, then _write_IN_Table inserts them one row at a time into tblInRecord.
 * Exists_IN_Table looks for an earlier tblInRecord row with the same key fields for a record type,
 * and Write_OUT_Table inserts one row into tblOutRecord. Every database method gets a new,
 * unopened connection from _getConnection, opens it itself and closes it on both success and
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.IxdeRa.Records;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.IxdeRa
{
    /// <summary>
    /// Reads and writes the IxdeRa exchange tables tblInRecord and tblOutRecord over OLE DB,
    /// using settings from AppSettings.
    /// </summary>
    public static class IxdeRaManager
    {
        /// <summary>
        /// Read from AppSettings on every access, so a settings change takes effect on the next
        /// call without a restart.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.IxdeRa.IsConnected");
            }
        }
        /// <summary>
        /// Also read on every access; a null or whitespace value makes IsActive false and makes
        /// _getConnection throw.
        /// </summary>
        public static string DBConnectionString
        {
            get
            {
                return ERP.Domain.Components.AppSettings.GetValue<string>("CyroNor.IxdeRa.DBConnectionString");
            }
        }

        #region PUBLIC METHODS
        /// <summary>
        /// Lets callers check the service before calling methods that would throw; it is true only
        /// when IsConnected is true and a non-blank connection string is set.
        /// </summary>
        public static bool IsActive()
        {
            if (!IxdeRaManager.IsConnected)
                return false;

            if (string.IsNullOrWhiteSpace(IxdeRaManager.DBConnectionString))
                return false;

            return true;
        }

        /// <summary>
        /// Runs the same two checks as IsActive but throws instead of returning false; the
        /// connection it returns is not opened, so each caller must open and close it.
        /// </summary>
        private static OleDbConnection _getConnection()
        {
            try
            {
                if (!IxdeRaManager.IsConnected)
                    throw new Exception("IxdeRa Non Attivo");

                if (string.IsNullOrWhiteSpace(IxdeRaManager.DBConnectionString))
                    throw new Exception("Stringa connessione Database mancante");

                return new OleDbConnection(IxdeRaManager.DBConnectionString);
            }
            catch (Exception ex)
            {
                // The rethrown exception carries only the message, so callers see a plain
                // Exception whatever the original type was.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Turns param into IN_Table records with the parser for the record type and writes them;
        /// param must be the list type that parser expects.
        /// </summary>
        public static async Task Write_IN_Table(RecordTypes type, object param)
        {
            List<IN_Table> parsedList = new List<IN_Table>();

            switch (type)
            {
                // The as cast yields null when param is not a List<int>, and that null is passed
                // on to Parse.
                case RecordTypes._001: parsedList = await CyroNor.IxdeRa.Records.StockComponents_001.Parse(param as List<int>); break;
                case RecordTypes._050: parsedList = await CyroNor.IxdeRa.Records.ComponentsStock_050.Parse(param as List<ProductTransactionRow>); break;
                // Both checks run, so the list type decides which parser is used; if param is
                // neither type, parsedList stays the empty list and the method throws below.
                case RecordTypes._150:
                    if (param is List<SalesOrderRow>) parsedList = await CyroNor.IxdeRa.Records.ProductionPlanning_150.ParseFromSalesOrder(param as List<SalesOrderRow>);
                    if (param is List<ReservationRow>) parsedList = await CyroNor.IxdeRa.Records.ProductionPlanning_150.ParseFromReservationRow(param as List<ReservationRow>);
                    break;
            }

            // Throws both for a null result and for an empty list, so a parse that finds nothing
            // is reported as a failure. The record type is written as its enum integer zero-padded
            // to three digits, e.g. 1 becomes "001".
            if (parsedList != default && parsedList.Any())
                await _write_IN_Table(parsedList, ((int)type).ToString("000"));
            else
                throw new Exception("Failed to parse data from database");
        }

        /// <summary>
        /// Inserts each record as a separate command on one connection with no transaction, so a
        /// failure partway through leaves earlier rows in the table. Returns false without opening
        /// a connection when the list is null or empty.
        /// </summary>
        private static async Task<bool> _write_IN_Table(List<IN_Table> itemLists, string recordType)
        {
            OleDbConnection con = _getConnection();

            try
            {
                if (itemLists != null && itemLists.Any())
                {
                    con.Open();
                    foreach (IN_Table item in itemLists)
                    {
                        // Taken per record, so rows in one batch can have slightly different
                        // timestamps; WritingDateTime and ProcessingDate get the same value.
                        DateTime currentDT = DateTime.Now;
                        int statusRow = 0;

                        OleDbCommand cmd = new OleDbCommand("", con);

                        // OLE DB binds ? placeholders by position, so the parameters must be added
                        // in exactly this column order; their names are not used for matching.
                        string query = "INSERT INTO tblInRecord (Status, WritingDateTime, ProcessingDate, RecordType, Field1, Field2, Field3, Field4, Field5, Field6, Field7, Field8, Field9, Field10, Field11, Field12, Field13, Field14, Field15, Field16, Field17, Field18, Field19, Field20, AdditionalField1, AdditionalField2, AdditionalField3, AdditionalField4, AdditionalField5, AdditionalField6) VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                        cmd.Parameters.Add(new OleDbParameter("Status", statusRow));
                        cmd.Parameters.Add(new OleDbParameter("WritingDateTime", currentDT));
                        cmd.Parameters.Add(new OleDbParameter("ProcessingDate", currentDT));
                        cmd.Parameters.Add(new OleDbParameter("RecordType", recordType));

                        // Reads the properties Field1 to Field20 of each record by reflection, in
                        // index order, to fill Field1 to Field20.
                        for (int i = 1; i <= 20; i++) // FIELD INDEXES
                            cmd.Parameters.Add(new OleDbParameter($"Field{i}", typeof(IN_Table).GetProperty("Field" + i).GetValue(item)));

                        // The six additional columns are always written as empty strings.
                        for (int i = 1; i <= 6; i++) // ADDITIONAL FIELD INDEXES
                            cmd.Parameters.Add(new OleDbParameter($"AdditionalField{i}", ""));

                        cmd.CommandText = query;
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                    con.Close();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Closes only if the open or an insert got far enough to open the connection.
                if (con.State != System.Data.ConnectionState.Closed)
                    con.Close();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when tblInRecord already holds a row with the same key fields as param for
        /// the record type. The keys are Field1 and Field6 for _001 and Field1 and Field2 for _150.
        /// </summary>
        public static async Task<bool> Exists_IN_Table(RecordTypes recordType, IN_Table param)
        {
            OleDbConnection con = _getConnection();

            try
            {
                con.Open();

                OleDbCommand cmd;
                OleDbDataReader rd;
                string where = string.Empty;
                List<string> whereValues = new List<string>();

                switch (recordType)
                {
                    case RecordTypes._001:
                        where = "Field1 = ? AND Field6 = ?";
                        // Concatenating with "" turns the field into a string, and a null field
                        // becomes an empty string rather than DBNull.
                        whereValues.Add("" + param.Field1);
                        whereValues.Add("" + param.Field6);
                        break;
                    // No key is defined for _050, so the empty where clause skips the query and
                    // the method returns false.
                    case RecordTypes._050: break;
                    case RecordTypes._150:
                        where = "Field1 = ? AND Field2 = ?";
                        whereValues.Add("" + param.Field1);
                        whereValues.Add("" + param.Field2);
                        break;
                    // Any record type not listed returns false.
                    default: con.Close(); return false;
                };

                if (!string.IsNullOrWhiteSpace(where))
                {
                    // Only the key clause comes from code; the values are passed as positional
                    // parameters in the order they were added to whereValues.
                    cmd = new OleDbCommand("SELECT TOP 1 IDRecord FROM TblInRecord WHERE " + where, con);
                    for (int i = 0; i < whereValues.Count; i++)
                        cmd.Parameters.Add(new OleDbParameter($"Where{i}", whereValues[i]));

                    rd = cmd.ExecuteReader();

                    // Any row means a match; TOP 1 keeps the read to one row.
                    if (rd.HasRows)
                    {
                        rd.Close();
                        cmd.Dispose();
                        con.Close();
                        return true;
                    }

                    rd.Close();
                    cmd.Dispose();
                }

                con.Close();
                return false;
            }
            catch (Exception ex)
            {
                con.Close();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns false without opening a connection when param is null; otherwise inserts one row
        /// into tblOutRecord.
        /// </summary>
        public static bool Write_OUT_Table(object param)
        {
            OleDbConnection con = _getConnection();

            try
            {
                if (param != null)
                {
                    con.Open();

                    OleDbCommand cmd = new OleDbCommand("", con);

                    string query = "INSERT INTO tblOutRecord (Status, WritingDateTime, ProcessingDate, RecordType, EventDateTime, OperBatchNumber, WorkOrder, DesignCode, FormulaCode, ComponentCode, ComponentLot, Quantity, Price, ReturnCode, Location, NReturnTank, ReturnTankDescr, Percentage, AdditionaleDate, AdditionalInfo, NTank, QuantDecimal, AdditionalInfo1, AdditionalInfo2, AdditionalInfo3, AdditionalReal, QuantityReq, QuantReqDecimal, AdditionalIntInfo1, AdditionalIntInfo2, AdditionalIntInfo3, AdditionalIntInfo4, AdditionalIntInfo5, ErrorLog , AdditionalField1, AdditionalField2, AdditionalField3, AdditionalField4, AdditionalField5, AdditionalField6) VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    // Status is written as database null, unlike the 0 that _write_IN_Table sets.
                    cmd.Parameters.Add(new OleDbParameter("Status", DBNull.Value));
                    // DateTime.Now is called separately for each timestamp, so the two values can
                    // differ slightly.
                    cmd.Parameters.Add(new OleDbParameter("WritingDateTime", DateTime.Now));
                    cmd.Parameters.Add(new OleDbParameter("ProcessingDate", DateTime.Now));

                    // These 37 names follow the column list after ProcessingDate, so together with
                    // the three parameters above they fill all 40 placeholders in order.
                    string[] textFields =
                    {
                        "RecordType", "EventDateTime", "OperBatchNumber", "WorkOrder", "DesignCode", "FormulaCode", "ComponentCode", "ComponentLot",
                        "Quantity", "Price", "ReturnCode", "Location", "NReturnTank", "ReturnTankDescr", "Percentage", "AdditionaleDate",
                        "AdditionalInfo", "NTank", "QuantDecimal", "AdditionalInfo1", "AdditionalInfo2", "AdditionalInfo3", "AdditionalReal",
                        "QuantityReq", "QuantReqDecimal", "AdditionalIntInfo1", "AdditionalIntInfo2", "AdditionalIntInfo3", "AdditionalIntInfo4",
                        "AdditionalIntInfo5", "ErrorLog ", "AdditionalField1", "AdditionalField2", "AdditionalField3", "AdditionalField4",
                        "AdditionalField5", "AdditionalField6"
                    };

                    // Every remaining column, including RecordType, is bound to an empty string.
                    foreach (string fieldName in textFields)
                        cmd.Parameters.Add(new OleDbParameter(fieldName, ""));

                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    con.Close();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Closes the connection only if it was opened before the failure.
                if (con.State != System.Data.ConnectionState.Closed)
                    con.Close();
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
