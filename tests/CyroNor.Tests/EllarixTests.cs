/*
 * Tests the Ellarix jobs against a StandIn's EllarixService. Database points the domain setting at
 * the StandIn and seeds one finished-good product with main and alternative measure units, a
 * group, a category, a default status and a VAT. The product job sends that product as an article
 * keyed by group and product code. The dispatch job sends a delivery note built from a
 * transaction's live rows, writes the returned number back and changes the transaction's state, so
 * a second run sends nothing.
 */
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class EllarixTests
    {
        private static TestDatabase Database(StandIn standIn) {
            var db = new TestDatabase();
            db.Setting("CyroNor.Ellarix.Domain", standIn.BaseUrl + "/ellarix");
            db.Setting("CyroNor.Ellarix.Username", "erp");
            db.Setting("CyroNor.Ellarix.Password", "pw");
            // Material 1 has product type 7, which this setting marks as a finished good, and 63
            // is the state the dispatched transaction must end in.
            db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:FinishedGood", "7");
            db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted", "63");
            db.Sql("INSERT INTO MeasureUnits (Id, Description, ExternalCode) VALUES (1, 'Chilogrammi', 'KG'), (2, 'Pezzi', 'UN');" +
                "INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 7);" +
                "INSERT INTO ProductGroups (Id, ExternalCode, MaterialId) VALUES (1, 'CAJ', 1);" +
                "INSERT INTO ProductCategories (Id, ExternalCode) VALUES (1, 'R10');" +
                "INSERT INTO ProductStatus (Id, IsDefault) VALUES (1, 1);" +
                "INSERT INTO Vats (Id, ExternalCode) VALUES (1, 'IVA21');" +
                "INSERT INTO Products (Id, Code, Description1, ProductGroupId, ProductCategoryId, MainMeasureUnitId, AlternativeMeasureUnitId, ProductStatusId, VatId) VALUES (1, 'BOX-40', 'Scatola', 1, 1, 1, 2, 1, 1);");
            return db;
        }

        [DbFact]
        public void ProductIsUpsertedAsAnArticle() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);

            var result = Start.Run("Ellarix.Product", "1");

            Assert.Equal(0, result.ExitCode);
            // The article code joins the group's external code and the product code with a slash,
            // and the job prints it.
            Assert.Equal("CAJ/BOX-40", result.Output.Trim());
            var ellarix = standIn.Service<EllarixService>();
            Assert.Equal("{\"username\":\"erp\",\"password\":\"pw\"}", ellarix.Logins.Single().ToJsonString());
            var payload = ellarix.Articles["CAJ/BOX-40"]["p_payload"];
            // The main unit's external code becomes the stock unit and the alternative unit's code
            // the invoicing unit.
            Assert.Equal(new[] { "Scatola", "KG", "UN", "S", "IVA21" },
                new[] { "descripcion", "um_stock", "um_fact", "detalla_lotes", "grp_impuesto" }.Select(x => (string)payload[x]));
        }

        [DbFact]
        public void DispatchOrderSendsProductsThenTheNoteOnceAndWritesTheNumberBack() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);
            // Row 2 is marked deleted, so only row 1 may appear among the note's items.
            db.Sql("INSERT INTO Deposits (Id, ExternalCode) VALUES (1, '3');" +
                "INSERT INTO Customers (Id, ExternalCode) VALUES (1, '4711');" +
                "INSERT INTO PaymentMethods (Id, ExternalCode) VALUES (1, 'P30');" +
                "INSERT INTO Deadlines (Id, ExternalCode) VALUES (1, 'B0');" +
                "INSERT INTO SalesAgents (Id, Code) VALUES (1, 'AG1');" +
                "INSERT INTO Currencies (Id, Code) VALUES (1, 'ARS');" +
                "INSERT INTO ProductTransactions (Id, DepositId, DocumentDate, DocumentNumber, TransactionTypeId, CustomerId, PaymentMethodId, DeadlineId, SalesAgentId, CurrencyId) VALUES (1, 1, '2026-12-10', 'R-100', 1, 1, 1, 1, 1, 1);" +
                "INSERT INTO ProductTransactionRows (ProductTransactionId, ProductId, RowNumber, InvoiceMeasureUnitId, InvoiceQuantity, IsDeleted) VALUES (1, 1, 1, 2, 500, 0), (1, 1, 2, 2, 9, 1)");

            // The first run sends the note and stores the number the service answers with.
            Assert.Equal(0, Start.Run("Ellarix.DispatchOrder", "1").ExitCode);
            // A transaction with an invoice number is not sent again.
            Assert.Equal(0, Start.Run("Ellarix.DispatchOrder", "1").ExitCode);

            var ellarix = standIn.Service<EllarixService>();
            var note = Assert.Single(ellarix.DeliveryNotes)["p_payload"];
            Assert.Equal(("R-100", "4711", "ARS"), ((string)note["nro_doc"], (string)note["ncta"], (string)note["moneda_fac"]));
            var item = Assert.Single(note["items"].AsArray());
            // The item uses the same group/product code as the article, and its quantity is row
            // 1's invoice quantity of 500.
            Assert.Equal(("CAJ/BOX-40", 500m), ((string)item["cod_artic"], (decimal)item["cantidad"]));
            using var context = db.Context();
            var transaction = context.ProductTransactions.Single();
            // The number written back is 1, and the state becomes the Accounted id 63 from the
            // settings.
            Assert.Equal(("1", 63), (transaction.InvoiceNumber, transaction.StateId));
        }
    }
}
