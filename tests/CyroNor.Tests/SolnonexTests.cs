/*
 * Tests of the SOLNONEX jobs, each on a new SQLite database from TestDatabase. The first test runs
 * three jobs through Start.Run and checks that each fails with exit code 1 and a known error
 * title. The other tests call a helper's private "_createOrUpdate" through SapTests.Step, giving
 * it the input rows and the field configuration from BaseHelper.GetConfiguration. They then open a
 * context on the same database and check which existing record was matched and updated, and which
 * linked rows were written.
 */
using System.Linq;
using CyroNor.SOLNONEX.Objects.Customers;
using CyroNor.SOLNONEX.Objects.Suppliers;
using CyroNor.SOLNONEX.Requests;
using Xunit;

namespace CyroNor.Tests
{
    public class SolnonexTests
    {
        [DbFact]
        public void JobsReadTheirConfigurationThenStopAtTheSqlServerObjects() {
            using var db = new TestDatabase();
            // Each pair is a job name and the start of the error text it must end with; the
            // Suppliers job is expected to report the same title as the Customers job.
            var jobs = new[] {
                ("SOLNONEX.Customers", "Error on reading SOLNONEX_Customers"),
                ("SOLNONEX.Suppliers", "Error on reading SOLNONEX_Customers"),
                ("SOLNONEX.ProductTransactions", "Error on executing SOLNONEX_WriteProductTransactions"),
            };
            foreach (var (job, title) in jobs) {
                var result = Start.Run(job);
                Assert.Equal(1, result.ExitCode);
                // The title is followed by ": " and then the message, so the assertion checks the
                // title only and not the message after it.
                Assert.StartsWith(title + ": ", result.Error);
            }
        }

        [DbFact]
        public void CustomerTakesTheDefaultSeriesRowMatchesByFiscalCodeAndGetsOneSeriesPerRow() {
            using var db = new TestDatabase();
            db.Setting("Advanced.ComboBoxItemsIds.PaymentMethodsPrintedBankInformations:CustomerInformations", 7);
            // The input rows' SeriesId values 1 and 2 are expected to be these two series in
            // insert order, with '01' as the default series.
            db.Sql("INSERT INTO Series (ExternalCode, IsDefault) VALUES ('01', 1), ('02', 0)");
            // Both input rows have code C9 but fiscal code FC1, so a match has to come from the
            // fiscal code and not from the code.
            db.Sql("INSERT INTO Customers (Code, FiscalCode, Name1) VALUES ('C1', 'FC1', 'Old')");
            var rows = new[] {
                new SOLNONEXCustomer { Code = "C9", FiscalCode = "FC1", Name1 = "Other company", SOLNONEX_CodiceDitta = "02", SeriesId = 2 },
                new SOLNONEXCustomer { Code = "C9", FiscalCode = "FC1", Name1 = "New", SOLNONEX_CodiceDitta = "01", SeriesId = 1,
                    SOLNONEX_PaymentMethodCode = "RB", SOLNONEX_BankDescription = "Bank", SOLNONEX_BankAbi = "01234", SOLNONEX_Iban = "IT00" },
            };

            // Grouping by Code puts both rows in one group, and that group is passed as a single
            // argument.
            int id = SapTests.Step<int>(typeof(SOLNONEX.Requests.Customers.Helper), "_createOrUpdate",
                rows.GroupBy(x => x.Code).Single(), BaseHelper.GetConfiguration("Customers"));

            using var context = db.Context();
            var customer = context.Customers.Single();
            // The existing customer keeps its code C1 and takes its name from the row of the
            // default series ('01'), not from "Other company".
            Assert.Equal((id, "C1", "New"), (customer.Id, customer.Code, customer.Name1));
            // One CustomerSeries row is expected for each input row, even though both rows update
            // the same customer.
            Assert.Equal(new int?[] { 1, 2 }, context.CustomerSeries.Where(x => x.CustomerId == id).Select(x => x.SeriesId).OrderBy(x => x).ToArray());
            Assert.Equal(7, context.PaymentMethods.Find(customer.PaymentMethodId).PrintedCustomerBankInformationsId);
            Assert.Equal(("01234", "IT00"), (context.Banks.Find(customer.BankId).Abi, context.Banks.Find(customer.BankId).Iban));
        }

        /// <summary>
        /// Each existing supplier has only one of the two keys, so each call can match it by that
        /// key alone.
        /// </summary>
        [DbFact]
        public void SupplierMatchesByVatNumberThenFiscalCode() {
            using var db = new TestDatabase();
            db.Sql("INSERT INTO Suppliers (Code, VatNumber, FiscalCode, Name1) VALUES ('S1', 'IT1', NULL, 'Old'), ('S2', NULL, 'FC2', 'Old')");
            var fields = BaseHelper.GetConfiguration("Suppliers");

            // X1 carries VAT number IT1 and updates S1. X2 has no VAT number, so it falls back to
            // fiscal code FC2 and updates S2.
            int byVat = SapTests.Step<int>(typeof(SOLNONEX.Requests.Suppliers.Helper), "_createOrUpdate", new SOLNONEXSupplier { Code = "X1", VatNumber = "IT1", Name1 = "A" }, fields);
            int byFiscalCode = SapTests.Step<int>(typeof(SOLNONEX.Requests.Suppliers.Helper), "_createOrUpdate", new SOLNONEXSupplier { Code = "X2", FiscalCode = "FC2", Name1 = "B" }, fields);

            using var context = db.Context();
            // No supplier is added: the codes stay S1 and S2, and only the names change to the
            // incoming ones.
            Assert.Equal(new[] { (1, "S1", "A"), (2, "S2", "B") }, context.Suppliers.OrderBy(x => x.Id).ToList().Select(x => (x.Id, x.Code, x.Name1)));
            Assert.Equal((1, 2), (byVat, byFiscalCode));
        }
    }
}
