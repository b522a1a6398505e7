using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

namespace ERP.Domain.Helpers
{
    /// <summary>Outbound delivery notes built from a trip's rows.</summary>
    public static class OutboundHelpers
    {
        /// <summary>A new outbound of the trip to a customer's destination, on the customer's terms. The caller adds it
        /// to the context (linking a pallet to one of its rows adds it too).</summary>
        public static async Task<ProductTransaction> GetProductTransaction(int transactionTypeId, Customer customer, int depositId, int destinationId, Trip trip, DateTime date, ErpDatabaseContainer dbContext) {
            var productTransaction = await _newProductTransaction(transactionTypeId, depositId, trip, date, customer.CurrencyId, dbContext);
            productTransaction.CustomerId = customer.Id;
            productTransaction.InvoiceCustomerId = customer.InvoiceCustomerId ?? customer.Id;
            productTransaction.DestinationId = destinationId;
            productTransaction.SalesAgentId = customer.SalesAgentId;
            productTransaction.SalesAgent2Id = customer.SalesAgent2Id;
            productTransaction.PaymentMethodId = customer.PaymentMethodId;
            productTransaction.DeadlineId = customer.DeadlineId;
            productTransaction.CarriageTypeId = customer.CarriageTypeId;
            productTransaction.TransportTypeId = customer.TransportTypeId;
            productTransaction.Discount1 = customer.Discount1;
            productTransaction.Discount2 = customer.Discount2;
            return productTransaction;
        }

        /// <summary>A new outbound of the trip to a supplier's plant, on the supplier's terms.</summary>
        public static async Task<ProductTransaction> GetProductTransaction(int transactionTypeId, Supplier supplier, int depositId, int plantId, Trip trip, DateTime date, ErpDatabaseContainer dbContext) {
            var productTransaction = await _newProductTransaction(transactionTypeId, depositId, trip, date, supplier.CurrencyId, dbContext);
            productTransaction.SupplierId = supplier.Id;
            productTransaction.PlantId = plantId;
            productTransaction.SalesAgentId = supplier.SalesAgentId;
            productTransaction.PaymentMethodId = supplier.PaymentMethodId;
            productTransaction.DeadlineId = supplier.DeadlineId;
            productTransaction.CarriageTypeId = supplier.CarriageTypeId;
            productTransaction.TransportTypeId = supplier.TransportTypeId;
            productTransaction.Discount1 = supplier.Discount1;
            productTransaction.Discount2 = supplier.Discount2;
            return productTransaction;
        }

        /// <summary>The row of an outbound that ships a trip row: the product of the delivery's order row, the trip
        /// row's shipping quantity in the product's units (linking pallets then makes it theirs) and its value. A sales
        /// order row is invoiced in its own unit at the delivery's price (else the order row's); a production order
        /// row is valued at its standard cost.</summary>
        public static Task<ProductTransactionRow> GetProductTransactionRow(ProductTransaction productTransaction, TripRow tripRow) {
            var delivery = tripRow.Delivery;
            var salesOrderRow = delivery.SalesOrderRow;
            var product = salesOrderRow != null ? salesOrderRow.Product : delivery.ProductionOrderRow.Product;

            var productTransactionRow = new ProductTransactionRow() {
                ProductTransaction = productTransaction,
                RowNumber = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).Select(x => x.RowNumber).DefaultIfEmpty(0).Max() + 1,
                ProductId = product.Id,
                ProductCategoryId = product.ProductCategoryId,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3 ?? 0,
                Grammage = product.Grammage ?? 0,
                CertificationId = product.CertificationId,
                ConaiId = product.ConaiId,
                ConaiWeight = product.ConaiWeight,
                VatId = salesOrderRow?.VatId ?? product.VatId,
                DeliveryId = delivery.Id,
                ProductionOrderRowId = delivery.ProductionOrderRowId,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.AlternativeMeasureUnitId,
                InvoiceMeasureUnitId = salesOrderRow != null ? salesOrderRow.MeasureUnitId ?? product.MainMeasureUnitId : (int?)null,
                MainQuantity = tripRow.ShippingQuantity,
                UdcNumber = tripRow.UdcNumber ?? 0,
                CreationDate = DateTime.Now,
            };
            _convertQuantities(productTransactionRow);

            if (salesOrderRow != null) {
                decimal price = delivery.Price.IsNullOrZero() ? salesOrderRow.Price : delivery.Price.Value;
                productTransactionRow.InvoiceValuePerUnit = price;
                // The value per main unit spreads the invoiced amount over the main quantity.
                productTransactionRow.ValuePerUnit = productTransactionRow.InvoiceMeasureUnitId == productTransactionRow.MainMeasureUnitId ? price
                    : productTransactionRow.MainQuantity == 0 ? 0
                    : Math.Round(price * (productTransactionRow.InvoiceQuantity ?? 0) / productTransactionRow.MainQuantity, 7);
            }
            else {
                productTransactionRow.ValuePerUnit = delivery.ProductionOrderRow.StandardCostPerUnit ?? 0;
            }

            return Task.FromResult(productTransactionRow);
        }

        /// <summary>Ships the pallet with the outbound row: the pallet is downloaded (out of stock) on that row, and the
        /// row's pallets, quantities and pallet count become those of the pallets linked to it.</summary>
        public static Task AddToOutbound(this Pallet pallet, ErpDatabaseContainer dbContext, ProductTransactionRow productTransactionRow) {
            pallet.OutboundProductTransactionRow = productTransactionRow;
            pallet.HasBeenDownloaded = true;
            var productTransactionRowPallet = new ProductTransactionRowPallet() {
                Pallet = pallet,
                ProductTransactionRow = productTransactionRow,
                Quantity = pallet.Quantity
            };
            productTransactionRow.ProductTransactionRowPallets.Add(productTransactionRowPallet);
            dbContext.ProductTransactionRowPallets.Add(productTransactionRowPallet);

            var pallets = productTransactionRow.ProductTransactionRowPallets.Where(x => !x.IsDeleted).ToList();
            productTransactionRow.UdcNumber = pallets.Count;
            productTransactionRow.MainQuantity = pallets.Sum(x => x.Quantity);
            _convertQuantities(productTransactionRow);
            return Task.CompletedTask;
        }

        private static async Task<ProductTransaction> _newProductTransaction(int transactionTypeId, int depositId, Trip trip, DateTime date, int? currencyId, ErpDatabaseContainer dbContext) {
            // The rate in force at the document's date; a currency with none counts at par.
            var exchangeRate = await dbContext.ExchangeRates
                .Where(x => !x.IsDeleted && x.CurrencyId == currencyId && x.Date <= date)
                .OrderByDescending(x => x.Date)
                .Select(x => (decimal?)x.ExchangeRateValue)
                .FirstOrDefaultAsync();

            return new ProductTransaction() {
                TransactionTypeId = transactionTypeId,
                DepositId = depositId,
                DocumentDate = date,
                IssueDate = date,
                IssueDateTime = date,
                TripId = trip?.Id,
                TransportDateTime = trip?.TransportDateTime,
                CurrencyId = currencyId,
                ExchangeRateValue = exchangeRate ?? 1,
            };
        }

        /// <summary>The alternative and invoice quantities of the row's main quantity.</summary>
        private static void _convertQuantities(ProductTransactionRow productTransactionRow) {
            productTransactionRow.ProductId.TryConvert(productTransactionRow.MainMeasureUnitId, productTransactionRow.AlternativeMeasureUnitId, productTransactionRow.Dimension1,
                productTransactionRow.Dimension2, productTransactionRow.Grammage ?? 0, productTransactionRow.MainQuantity, out decimal alternativeQuantity);
            productTransactionRow.AlternativeQuantity = alternativeQuantity;
            if (!productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero()) {
                productTransactionRow.ProductId.TryConvert(productTransactionRow.MainMeasureUnitId, productTransactionRow.InvoiceMeasureUnitId, productTransactionRow.Dimension1,
                    productTransactionRow.Dimension2, productTransactionRow.Grammage ?? 0, productTransactionRow.MainQuantity, out decimal invoiceQuantity);
                productTransactionRow.InvoiceQuantity = invoiceQuantity;
            }
        }
    }
}
