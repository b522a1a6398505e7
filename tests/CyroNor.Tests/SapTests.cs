/*
 * Checks the SAP jobs and the private upsert steps behind them. Step calls a helper's private
 * static async method by reflection and waits for it, so a test can hand staging objects straight
 * to _createOrUpdate and read back the rows it leaves. The first test instead runs every SAP job
 * against a database without the SAP staging objects and expects each to stop with its own
 * message. Field lists come from BaseHelper.GetConfiguration per entity and decide which fields an
 * update may overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CyroNor.SAP.Objects.Customers;
using CyroNor.SAP.Objects.InboundProductTransactionRows;
using CyroNor.SAP.Objects.Products;
using CyroNor.SAP.Objects.PurchaseOrderRows;
using CyroNor.SAP.Objects.Suppliers;
using CyroNor.SAP.Requests;
using ERP.Database;
using Xunit;

namespace CyroNor.Tests
{
    public class SapTests
    {
        /// <summary>Runs a helper's private step the jobs go through after reading the staging rows.</summary>
        internal static T Step<T>(Type helper, string method, params object[] args) {
            var task = (Task)helper.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            // GetResult rethrows the task's own exception rather than an AggregateException, which
            // is what lets Assert.Throws<SAPExceptions> catch it.
            task.GetAwaiter().GetResult();
            // Only a Task<T> of exactly T yields a value; a plain Task, or a Task<X> asked for as
            // Step<object>, gives default.
            return task is Task<T> result ? result.Result : default;
        }

        /// <summary>
        /// Read once, when the class is first used, and shared by the customer tests; the upsert
        /// test shows that Name1 is in it and ExternalCode is not.
        /// </summary>
        private static readonly List<string> Fields = BaseHelper.GetConfiguration("Customers");

        [DbFact]
        public void JobsReadTheirConfigurationThenStopAtTheSqlServerObjects() {
            using var db = new TestDatabase();
            // Each job with its arguments and the prefix its error must start with; the reads, the
            // product write and the two executions each name the SQL Server object they failed on.
            var jobs = new[] {
                (new[] { "SAP.Customers" }, "Error on reading SAP_Customers"),
                (new[] { "SAP.CustomerRisks", "C1" }, "Error on reading SAP_GetCustomerRisks"),
                (new[] { "SAP.Suppliers" }, "Error on reading SAP_Suppliers"),
                (new[] { "SAP.Products" }, "Error on reading SAP_Products"),
                (new[] { "SAP.WriteProduct", "1" }, "Error on writing DYNA_Product"),
                (new[] { "SAP.PurchaseOrders", "PO1;S1" }, "Error on reading SAP_PurchaseOrders"),
                (new[] { "SAP.InboundProductTransactions", "D1;1" }, "Error on reading SAP_InboundProductTransactions"),
                (new[] { "SAP.Invoices" }, "Error on executing SAP_WriteInvoices"),
                (new[] { "SAP.ProductTransactions", "3" }, "Error on executing SAP_WriteProductTransactions"),
            };
            foreach (var (args, title) in jobs) {
                var result = Start.Run(args);
                Assert.Equal(1, result.ExitCode);
                Assert.StartsWith(title + ": ", result.Error);
            }
            // The failed risk read is logged for its code.
            using var context = db.Context();
            // Of all nine failures, only the risk read leaves a request row.
            var log = Assert.Single(context.CyroNorions);
            Assert.Equal(("SAP#CustomerRisks", -1, "C1", false), (log.CyroNorClass, log.TableRecordId, log.ImportCode, log.Processed));
        }

        [DbFact]
        public void NewCustomerIsInsertedWithTheLookupsItNames() {
            using var db = new TestDatabase();
            var staging = new SAPCustomer {
                Code = "C1", Name1 = "Acme", VatNumber = "IT1",
                SAP_PaymentMethodCode = "BB30", SAP_PaymentMethodDescription = "Bank transfer 30", SAP_DeadlineCode = "30", SAP_VatCode = "22",
                SAP_CurrencyCode = "EUR", SAP_SalesAgentCode = "AG1", SAP_CarriageTypeCode = "FCA", SAP_TransportTypeCode = "TRUCK", SAP_CommercialCode = "COM1",
            };

            // The helper returns the id of the customer it wrote.
            int id = Step<int>(typeof(SAP.Requests.Customers.Helper), "_createOrUpdate", staging, Fields);

            using var context = db.Context();
            var customer = context.Customers.Find(id);
            Assert.Equal(("C1", "Acme"), (customer.Code, customer.Name1));
            // The missing lookups are created from the staging codes; the payment method also
            // takes the staging description.
            Assert.Equal("Bank transfer 30", context.PaymentMethods.Find(customer.PaymentMethodId).Description);
            Assert.Equal("30", context.Deadlines.Find(customer.DeadlineId).Code);
            Assert.Equal("22", context.Vats.Find(customer.VatId).ExternalCode);
            Assert.Equal("EUR", context.Currencies.Find(customer.CurrencyId).Code);
            Assert.Equal("AG1", context.SalesAgents.Find(customer.SalesAgentId).Code);
            Assert.Equal("FCA", context.CarriageTypes.Find(customer.CarriageTypeId).Code);
            Assert.Equal("TRUCK", context.TransportTypes.Find(customer.TransportTypeId).Code);
            Assert.Equal("COM1", context.Commercials.Find(customer.CommercialId).Code);
            // A second customer naming the same codes reuses those rows.
            Step<int>(typeof(SAP.Requests.Customers.Helper), "_createOrUpdate", new SAPCustomer { Code = "C2", SAP_PaymentMethodCode = "BB30", SAP_CurrencyCode = "EUR" }, Fields);
            // Single queries the database, so the context opened before this second call still
            // counts the rows it added.
            Assert.Single(context.PaymentMethods);
            Assert.Single(context.Currencies);
        }

        [DbFact]
        public void UpsertsMatchByCodeThenVatNumberAndOverwriteOnlyTheConfiguredFields() {
            using var db = new TestDatabase();
            db.Sql("INSERT INTO Customers (Code, VatNumber, Name1, ExternalCode) VALUES ('C1', 'IT1', 'Old', 'X1'), ('C2', 'IT2', 'Other', 'X2')");
            db.Sql("INSERT INTO Suppliers (Code, VatNumber, Name1, ExternalCode) VALUES ('S1', 'IT9', 'Old', 'Y1')");
            var customers = typeof(SAP.Requests.Customers.Helper);

            // C1 is found by code: Name1 is overwritten, but ExternalCode keeps X1 because it is
            // not a configured field.
            int byCode = Step<int>(customers, "_createOrUpdate", new SAPCustomer { Code = "C1", VatNumber = "IT1", Name1 = "New", ExternalCode = "Z" }, Fields);
            // No customer has code C9, so VAT number IT2 finds row 2, whose code and name are then
            // replaced.
            int byVat = Step<int>(customers, "_createOrUpdate", new SAPCustomer { Code = "C9", VatNumber = "IT2", Name1 = "Renamed" }, Fields);
            // The supplier step matches S1 by VAT number IT9 in the same way and leaves
            // ExternalCode Y1.
            int supplier = Step<int>(typeof(SAP.Requests.Suppliers.Helper), "_createOrUpdate",
                new SAPSupplier { Code = "S7", VatNumber = "IT9", Name1 = "New", ExternalCode = "Z" }, BaseHelper.GetConfiguration("Suppliers"));

            using var context = db.Context();
            var rows = context.Customers.OrderBy(x => x.Id).ToList().Select(x => (x.Id, x.Code, x.Name1, x.ExternalCode));
            Assert.Equal(new[] { (1, "C1", "New", "X1"), (2, "C9", "Renamed", "X2") }, rows);
            Assert.Equal((1, 2), (byCode, byVat));
            var s = context.Suppliers.Single();
            Assert.Equal((supplier, "S7", "New", "Y1"), (s.Id, s.Code, s.Name1, s.ExternalCode));
        }

        [DbFact]
        public void ProductIsKeyedByCodeAndGroupWithPurchaseAndSaleUnits() {
            using var db = new TestDatabase();
            db.Sql("INSERT INTO Products (Code, ProductGroupId, Description1, MainMeasureUnitId) VALUES ('P1', 1, 'Old', 0)");
            var products = typeof(SAP.Requests.Products.Helper);
            var fields = BaseHelper.GetConfiguration("Products");

            // The existing P1 is in group 1, so P1 in group 2 becomes a new product and the old
            // row keeps its description.
            Step<object>(products, "_createOrUpdate", new SAPProduct { Code = "P1", ProductGroupId = 2, Description1 = "Sheet", SAP_PurchaseMeasureUnit = "KG", SAP_SaleMeasureUnit = "PZ", SAP_ProductCategory = "CAT" }, fields);

            using var context = db.Context();
            var product = context.Products.Single(x => x.ProductGroupId == 2);
            Assert.Equal("Old", context.Products.Single(x => x.ProductGroupId == 1).Description1);
            // The purchase unit KG becomes the main unit and the sale unit PZ the alternative one;
            // both units and the category exist afterwards with those codes.
            Assert.Equal(("Sheet", "KG", "PZ", "CAT"), (product.Description1, context.MeasureUnits.Find(product.MainMeasureUnitId).Code,
                context.MeasureUnits.Find(product.AlternativeMeasureUnitId).Code, context.ProductCategories.Find(product.ProductCategoryId).Code));
        }

        [DbFact]
        public void DocumentRowsAreUpdatedInTheDocumentsContextAndNeedAProduct() {
            using var db = new TestDatabase();
            db.Sql("INSERT INTO PurchaseOrderRows (PurchaseOrderId, ProductId, RowNumber, MainQuantity, MainMeasureUnitId, DeliveryDate) VALUES (1, 1, 1, 10, 1, '2026-03-02')");
            db.Sql("INSERT INTO ProductTransactionRows (ProductTransactionId, ProductId, RowNumber, MainQuantity, MainMeasureUnitId) VALUES (1, 1, 1, 10, 1)");
            db.Sql("INSERT INTO MeasureUnits (Code, Type) VALUES ('KG', 0)");

            // Both row steps take this context, and the test saves it itself before checking from
            // a new context.
            using (var context = db.Context()) {
                Step<PurchaseOrderRow>(typeof(SAP.Requests.PurchaseOrderRows.Helper), "_createOrUpdate",
                    new SAPPurchaseOrderRow { Id = 1, ProductId = 1, MainQuantity = 25, MainMeasureUnitId = 1 }, BaseHelper.GetConfiguration("PurchaseOrderRows"), context);
                Step<ProductTransactionRow>(typeof(SAP.Requests.InboundProductTransactionRows.Helper), "_createOrUpdate",
                    new SAPInboundProductTransactionRow { Id = 1, ProductId = 1, MainQuantity = 30, MainMeasureUnitId = 1 }, BaseHelper.GetConfiguration("InboundProductTransactionRows"), context);
                context.SaveChanges();
            }
            using (var context = db.Context()) {
                Assert.Equal((25m, 30m), (context.PurchaseOrderRows.Single().MainQuantity, context.ProductTransactionRows.Single().MainQuantity));
                // A row naming an unknown product code and no ProductId fails with one Missing
                // entry holding that code, even with an empty field list.
                var missing = Assert.Throws<SAPExceptions>(() => Step<PurchaseOrderRow>(typeof(SAP.Requests.PurchaseOrderRows.Helper), "_createOrUpdate",
                    new SAPPurchaseOrderRow { SAP_ProductCode = "NOPE", MainMeasureUnitId = 1 }, new List<string>(), context));
                Assert.Equal(("Missing", "NOPE"), (missing.Exceptions.Single().Title, missing.Exceptions.Single().SolmelioMessage));
            }
        }
    }
}
