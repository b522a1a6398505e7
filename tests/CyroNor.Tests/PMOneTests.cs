/*
 * Tests PMOne.ImportRolls, which reads paper rolls from a plant table. The table lives in a SQLite
 * file served over the SQL Server protocol by SqlServerStandIn.Server. StandInDatabase runs its
 * SQL on the file before starting the server on a free port, gives the server's name for the
 * CyroNor.PMOne.Server setting, and lets a test add rows or read them back between runs. The
 * checks cover how rolls group into one inbound transaction with one row per production order row,
 * the IsRead flags, and how an existing document number is matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>A SQLite file served by the SQL Server stand-in as a plant or staging database.</summary>
    internal sealed class StandInDatabase : IDisposable
    {
        /// <summary>
        /// A new file per instance, so parallel tests never share plant data.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), $"cyronor-standin-{Guid.NewGuid():N}.db");
        private readonly SqlServerStandIn.Server _server;

        public StandInDatabase(string sql) {
            // The table and rows are written before the server opens the file.
            Rows(sql);
            // Port 0 lets the server pick a free port, read back through Port for Address.
            _server = new SqlServerStandIn.Server(0, _path);
            _server.Start();
        }

        /// <summary>The server as SqlClient names it.</summary>
        public string Address => $"127.0.0.1,{_server.Port}";

        /// <summary>Runs SQL on the file and gives the rows it reads, each as its values joined by '|'.</summary>
        public List<string> Rows(string sql) {
            var rows = new List<string>();
            // With pooling off, disposing the connection really closes the file. Otherwise Dispose
            // could not delete it.
            using (var connection = new SqliteConnection($"Data Source={_path};Pooling=False")) {
                connection.Open();
                using (var command = connection.CreateCommand()) {
                    command.CommandText = sql;
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                    }
                }
            }
            // Statements that read nothing, such as INSERT, give an empty list.
            return rows;
        }

        public void Dispose() {
            // The server is stopped before its file is deleted.
            _server.Dispose();
            File.Delete(_path);
        }
    }

    public class PMOneTests
    {
        [DbFact]
        public void ImportRollsStoresOneInboundRowPerOrderRowAndMarksTheRollsRead() {
            // Three rolls of document R100 at deposit D1: two of product 101 for production order
            // row 7 and one of product 102 for row 8.
            using var plant = new StandInDatabase(@"
CREATE TABLE PMOne_RollsImport (MachineCode VARCHAR(20), SupplierCode VARCHAR(20), DepositCode VARCHAR(20), TransactionTypeCode VARCHAR(20), DocumentNumber VARCHAR(20),
    DocumentDate DATETIME, Sscc VARCHAR(20), Barcode VARCHAR(30), ExternalReference VARCHAR(50), ProductionDateTime DATETIME, PaperTypeCode VARCHAR(20),
    Grammage INT, Width INT, LinearMeters INT, Quantity INT, ProductId INT, ProductionOrderRowId INT, IsRead BIT NOT NULL DEFAULT 0);
INSERT INTO PMOne_RollsImport VALUES
    ('PM1', 'SUP1', 'D1', 'ENT', 'R100', '2025-03-01', '380000000000000011', 'KL1401600120007500', 'r1', '2025-03-01 06:10:00', 'KL', 140, 1600, 7500, 1200, 101, 7, 0),
    ('PM1', 'SUP1', 'D1', 'ENT', 'R100', '2025-03-01', '380000000000000028', 'KL1401600115007200', 'r2', '2025-03-01 06:40:00', 'KL', 140, 1600, 7200, 1150, 101, 7, 0),
    ('PM1', 'SUP1', 'D1', 'ENT', 'R100', '2025-03-01', '380000000000000035', 'FL1202500130009000', 'r3', '2025-03-01 07:05:00', 'FL', 120, 2500, 9000, 1300, 102, 8, 0);");
            using var db = new TestDatabase();
            db.Setting("CyroNor.PMOne.Server", plant.Address);
            db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed", 30);
            // The machine exists only as a machine, not as a deposit.
            db.Sql(@"INSERT INTO Deposits (Id, Code) VALUES (1, 'D1'); INSERT INTO DepositLocations (Id, DepositId) VALUES (5, 1);
INSERT INTO Suppliers (Id, Code) VALUES (1, 'SUP1'); INSERT INTO Machines (Id, Code) VALUES (1, 'PM1'); INSERT INTO TransactionTypes (Id, Code) VALUES (3, 'ENT');
INSERT INTO Products (Id, MainMeasureUnitId) VALUES (101, 1), (102, 1);");

            var result = Start.Run("PMOne.ImportRolls", "0");

            Assert.Equal(0, result.ExitCode);
            using var dbContext = db.Context();
            var transaction = dbContext.ProductTransactions.Include("ProductTransactionRows.ProductTransactionRowPallets.Pallet").Single();
            // R100D1 joins the plant's document number and deposit code. State 30 is the Printed
            // setting, and machine 1 is PM1.
            Assert.Equal(("R100D1", 30, 1), (transaction.DocumentNumber, transaction.StateId, transaction.MachineId));
            // Rolls are summed per production order row, with rows numbered from 1. Row 7 gets
            // 1200 + 1150 = 2350 on 2 pallets, and row 8 gets 1300 on 1.
            Assert.Equal(new[] { "1:101:7:2350:2", "2:102:8:1300:1" }, transaction.ProductTransactionRows.OrderBy(x => x.RowNumber)
                .Select(x => $"{x.RowNumber}:{x.ProductId}:{x.ProductionOrderRowId}:{x.MainQuantity:0}:{x.ProductTransactionRowPallets.Count}"));
            // 5 is the only location of deposit D1.
            Assert.All(dbContext.Pallets, x => Assert.Equal(5, x.DepositLocationId));
            // Every plant row is flagged read after the import.
            Assert.Equal(new[] { "1", "1", "1" }, plant.Rows("SELECT IsRead FROM PMOne_RollsImport"));
        }

        [DbFact]
        public void ImportRollsFinishesWithNoNewRollsAndMatchesTheWholeDocumentNumberWithOrWithoutSupplierAndMachine() {
            // Starts with an empty roll table. Transaction R100D1 already exists in the ERP.
            using var plant = new StandInDatabase(@"
CREATE TABLE PMOne_RollsImport (MachineCode VARCHAR(20), SupplierCode VARCHAR(20), DepositCode VARCHAR(20), TransactionTypeCode VARCHAR(20), DocumentNumber VARCHAR(20),
    DocumentDate DATETIME, Sscc VARCHAR(20), Barcode VARCHAR(30), ExternalReference VARCHAR(50), ProductionDateTime DATETIME, PaperTypeCode VARCHAR(20),
    Grammage INT, Width INT, LinearMeters INT, Quantity INT, ProductId INT, ProductionOrderRowId INT, IsRead BIT NOT NULL DEFAULT 0);");
            using var db = new TestDatabase();
            db.Setting("CyroNor.PMOne.Server", plant.Address);
            db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed", 30);
            db.Sql(@"INSERT INTO Deposits (Id, Code) VALUES (1, 'D1'); INSERT INTO DepositLocations (Id, DepositId) VALUES (5, 1);
INSERT INTO Suppliers (Id, Code) VALUES (1, 'SUP1'); INSERT INTO Machines (Id, Code) VALUES (1, 'PM1'); INSERT INTO TransactionTypes (Id, Code) VALUES (3, 'ENT');
INSERT INTO Products (Id, MainMeasureUnitId) VALUES (101, 1);
INSERT INTO ProductTransactions (Id, TransactionTypeId, SupplierId, MachineId, DepositId, DocumentNumber, DocumentDate) VALUES (1, 3, 1, 1, 1, 'R100D1', '2025-03-01');");

            // With no rolls the job still exits 0 and creates nothing.
            var nothingNew = Start.Run("PMOne.ImportRolls", "0");
            // Document 00 at D1 gives 00D1. The existing R100D1 ends with those same characters.
            plant.Rows(@"INSERT INTO PMOne_RollsImport VALUES
    ('PM1', 'SUP1', 'D1', 'ENT', '00', '2025-03-02', '380000000000000042', 'KL1401600120007500', 'r4', '2025-03-02 06:10:00', 'KL', 140, 1600, 7500, 1200, 101, 7, 0);");
            var endingTheSame = Start.Run("PMOne.ImportRolls", "0");
            // Empty machine and supplier codes.
            plant.Rows(@"INSERT INTO PMOne_RollsImport VALUES
    ('', '', 'D1', 'ENT', 'R200', '2025-03-03', '380000000000000059', 'KL1401600120007500', 'r5', '2025-03-03 06:10:00', 'KL', 140, 1600, 7500, 1200, 101, 7, 0);");
            var noSupplierOrMachine = Start.Run("PMOne.ImportRolls", "0");

            Assert.Equal(new[] { 0, 0, 0 }, new[] { nothingNew.ExitCode, endingTheSame.ExitCode, noSupplierOrMachine.ExitCode });
            using var dbContext = db.Context();
            // R100D1 keeps its zero rows, and 00D1 is a new transaction, so only the whole number
            // matches. R200D1 has neither supplier nor machine.
            Assert.Equal(new[] { "R100D1:1:1:0", "00D1:1:1:1", "R200D1:::1" }, dbContext.ProductTransactions.Include("ProductTransactionRows").OrderBy(x => x.Id).ToList()
                .Select(x => $"{x.DocumentNumber}:{x.SupplierId}:{x.MachineId}:{x.ProductTransactionRows.Count}"));
        }
    }
}
