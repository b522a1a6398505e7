/*
 * Turns each pending staging request into an ERP Order carrying a production row, a sales row, or
 * both, then records the outcome back in the staging database. GetOrders fetches the requests and
 * handles each one on its own database context: GetBaseData loads the customer, BOM and
 * destination; GetOrder and the two row builders assemble the entity graph; one SaveChanges writes
 * it. On success it may write sync log entries, then it calls SetProcessed. Any exception for a
 * request becomes a message passed to SetNotProcessed, and the loop moves on to the next request.
 * OdooExceptions lets validation collect several messages and throw them together.
 */
using CyroNor.Odoo.Objects;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Odoo
{
    public class OdooManager
    {
        /// <summary>
        /// Returns true whenever the loop finishes, however many requests failed; a failure for one
        /// request is reported for that request only.
        /// </summary>
        public static async Task<bool> GetOrders()
        {
            // An error while fetching is not caught here, so it reaches the caller before any
            // request is handled.
            List<OdooOrderItem> orderItems = await global::CyroNor.Odoo.Requests.Api.GetOrders();

            foreach (OdooOrderItem orderItem in orderItems)
            {
                try
                {
                    // Each request gets a fresh context, so entities added or changed by a failed
                    // request, including the counter increment from GetOrder, are dropped with the
                    // context and never saved with a later request.
                    using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                    {
                        var data = await GetBaseData(orderItem, dbContext);

                        Order order = await GetOrder(orderItem, data, dbContext);

                        // A production row is built for OrderType 0 or 1, and a sales row (next
                        // line) for 0 or 2; for any other value neither row is built.
                        ProductionOrderRow productionOrderRow = null; if (orderItem.OrderType == 0 || orderItem.OrderType == 1) { productionOrderRow = GetProductionOrderRow(orderItem, data, dbContext); order.ProductionOrderRows.Add(productionOrderRow); }
                        SalesOrderRow salesOrderRow = null; if (orderItem.OrderType == 0 || orderItem.OrderType == 2) { salesOrderRow = GetSalesOrderRow(orderItem, data, dbContext); order.SalesOrderRows.Add(salesOrderRow); }

                        // The order is always newly built, so it is normally detached; adding it
                        // also adds the rows hanging off its collections and their routings and
                        // deliveries.
                        if (dbContext.Entry(order).State == EntityState.Detached)
                        {
                            dbContext.Orders.Add(order);
                        }

                        // Entity ids exist only after this save, which also stores the incremented
                        // document counter; a result of -1 becomes an OdooExceptions and the
                        // request is reported as not processed.
                        if (dbContext.SaveChanges() == -1)
                        {
                            throw new OdooExceptions($"Error saving Order  {orderItem.CustomerCode} - {orderItem.ProductCode} - {orderItem.Quantity:N0}");
                        }

                        // Log entries are written only when the production row received an id from
                        // the save and toProduce was 1.
                        if (productionOrderRow != null && !((int?)productionOrderRow.Id).IsNullOrZero() && productionOrderRow.ShouldSync)
                        {
                            SyncDataLog.Write(dbContext, DrDataTransferClass.ProductionOrderRow, productionOrderRow.Id, order.Id);
                            SyncDataLog.Write(dbContext, DrDataTransferClass.ProductionOrderRowRoutings, productionOrderRow.Id, order.Id);
                        }

                        await global::CyroNor.Odoo.Requests.Api.SetProcessed(orderItem.Id, order, productionOrderRow, salesOrderRow);
                    }
                }
                catch (Exception ex)
                {
                    // OdooExceptions yields its collected messages; any other exception yields one
                    // generic message carrying the customer, product and quantity.
                    string message = string.Empty;
                    if (ex is OdooExceptions)
                    {
                        // Each message gets a trailing semicolon and they are joined by newlines,
                        // e.g. a missing customer 17 and BOM "X" give "Customer 17 not found;" and
                        // "Bom X not found;" on two lines.
                        message = string.Join(Environment.NewLine, (ex as OdooExceptions).Exceptions.Select(x => x.Message + ";").ToList());
                    }
                    else
                    {
                        message = $"Unhandled exception building Order {orderItem.CustomerCode} - {orderItem.ProductCode} - {orderItem.Quantity:N0}: {ex.Message}";
                    }

                    await global::CyroNor.Odoo.Requests.Api.SetNotProcessed(orderItem.Id, message);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs all three lookups before throwing, so one failure message names every missing
        /// record at once. It has no await, so it runs synchronously, and its exception surfaces
        /// when the caller awaits the task.
        /// </summary>
        private static async Task<(Customer customer, Destination destination, Bom bom)> GetBaseData(OdooOrderItem orderItem, ErpDatabaseContainer dbContext)
        {
            var exceptions = new OdooExceptions();

            // CustomerCode is matched against the customer Id, and deleted customers are treated
            // as missing.
            Customer customer = dbContext.Customers.Where(x => x.Id == orderItem.CustomerCode && !x.IsDeleted).FirstOrDefault();
            if (customer == null)
            {
                exceptions.Add($"Customer {orderItem.CustomerCode} not found");
            }

            // The includes load in one query the product, its main measure unit, the BOM detail
            // and the component routings with machines that the row builders read. With several
            // non-deleted BOMs sharing a code, FirstOrDefault without ordering picks any one of
            // them.
            Bom bom = dbContext.Boms
                .Where(x => x.Code == orderItem.ProductCode)
                .Where(x => !x.IsDeleted)
                .Include(x => x.Product.MainMeasureUnit)
                .Include(x => x.Product.ProductGroup.Material)
                .Include(x => x.BomDetail)
                .Include(x => x.BomComponents.Select(y => y.BomRouting.Machine))
                .FirstOrDefault();
            if (bom == null)
            {
                exceptions.Add($"Bom {orderItem.ProductCode} not found");
            }

            Destination destination = dbContext.Destinations.Where(x => x.Id == orderItem.DestinationId && !x.IsDeleted).FirstOrDefault();
            if (destination == null)
            {
                exceptions.Add($"Destination #{orderItem.DestinationId} not found");
            }

            if (exceptions.Exceptions.Any())
            {
                throw exceptions;
            }

            return (customer, destination, bom);
        }

        /// <summary>
        /// Builds the order header only; rows are added by the caller. It has no await, so it
        /// completes synchronously.
        /// </summary>
        private static async Task<Order> GetOrder(OdooOrderItem orderItem, (Customer customer, Destination destination, Bom bom) data, ErpDatabaseContainer dbContext)
        {
            // A BOM of Type 5 gives the order type id from the RollCut setting, any other type the
            // FoldingCartonBoxes one; taking the document number also advances the counter in this
            // context, which is saved only with the order.
            Order order = new Order()
            {
                TypeId = data.bom.Type == 5 ? AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.OrderTypes:RollCut") : AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.OrderTypes:FoldingCartonBoxes"),
                CustomerId = data.customer.Id,
                DocumentNumber = _getNextAvailableCode(dbContext),
                Date = DateTime.Today,
                UserId = 1,

                IsLocked = orderItem.OrderType == 0,
                IsConfirmationPrinted = false,
            };
            return order;
        }

        /// <summary>
        /// Copies product, quality and sheet size from the BOM, sets the quantities and clones each
        /// active BOM routing into a routing of the row.
        /// </summary>
        private static ProductionOrderRow GetProductionOrderRow(OdooOrderItem orderItem, (Customer customer, Destination destination, Bom bom) data, ErpDatabaseContainer dbContext)
        {
            ProductionOrderRow productionOrderRow = new ProductionOrderRow()
            {
                CustomerReference = string.Empty,
                ProductionDate = orderItem.ShippingDate,

                JobNumber = 1,
                RowNumber = 0,
                JobRowNumber = 0,

                Discount1 = 0,
                Discount2 = 0,

                IsClosed = false,
                IsDeleted = false,
            };



            productionOrderRow.ProductId = data.bom.ProductId;
            productionOrderRow.QualityId = data.bom.Product.QualityId;
            productionOrderRow.SheetLength = data.bom.BomDetail.SheetLength;
            productionOrderRow.SheetWidth = data.bom.BomDetail.SheetWidth;

            // Only a roll-cut BOM (Type 5) whose product unit is Type 7 gets a production quantity
            // different from the ordered one; every other case uses the ordered quantity for all
            // three fields.
            if (data.bom.Product.MainMeasureUnit.Type == 7 && data.bom.Type == 5)
            {
                productionOrderRow.Quantity = orderItem.Quantity;

                // The per-roll quantity is checked before dividing, so a zero value fails the
                // request with a readable message instead of a division by zero.
                var rollUnitQuantityKg = BomHelper.GetRollCutUnitQuantity(data.bom.BomDetail);
                if (rollUnitQuantityKg == 0)
                {
                    throw new OdooExceptions("Roll Unit Kg is equal to 0: cannot get rolls number");
                }

                // ProductionQuantity is the number of rolls, the ordered quantity divided by the
                // per-roll quantity and rounded up by Math.Ceiling, while Quantity and
                // RequirementQuantity keep the ordered amount.
                productionOrderRow.ProductionQuantity = Math.Ceiling(orderItem.Quantity / rollUnitQuantityKg);
                productionOrderRow.RequirementQuantity = orderItem.Quantity;
            }
            else
            {
                productionOrderRow.Quantity = orderItem.Quantity;
                productionOrderRow.ProductionQuantity = orderItem.Quantity;
                productionOrderRow.RequirementQuantity = orderItem.Quantity;
            }

            productionOrderRow.ProductionOrderRowRoutingsModeId = 405;
            // Only non-deleted components that reference a routing are copied; ToList materialises
            // them before the row's collection is changed.
            foreach (BomRouting bomRouting in data.bom.BomComponents.Where(x => x.BomRoutingId.HasValue && !x.IsDeleted).Select(x => x.BomRouting).ToList())
            {
                // Sequence is shifted down by one, so a BOM routing with Sequence 1 becomes 0 on
                // the order row.
                ProductionOrderRowRouting productionOrderRowRouting = new ProductionOrderRowRouting
                {
                    Sequence = bomRouting.Sequence - 1,
                    Machine = bomRouting.Machine,
                    MachineId = bomRouting.MachineId,

                    NumberIn = bomRouting.NumberIn,
                    NumberOut = bomRouting.NumberOut,
                    ProductGroupIdIn = bomRouting.ProductGroupIdIn,
                    ProductGroupIdOut = bomRouting.ProductGroupIdOut,

                    QuantityPerBundle = bomRouting.QuantityPerBundle,
                    BundlesPerLayer = bomRouting.BundlesPerLayer,
                    LayersPerPallet = bomRouting.LayersPerPallet,
                    QuantityPerPallet = bomRouting.QuantityPerPallet,
                    PalletTypeId = bomRouting.PalletTypeId,

                    IsDeleted = false,
                    IsPalletStrapped = bomRouting.IsPalletStrapped,
                    IsPalletWrapped = bomRouting.IsPalletWrapped,
                };
                productionOrderRow.ProductionOrderRowRoutings.Add(productionOrderRowRouting);
            }

            // Only a toProduce value of exactly 1 marks the row for syncing; any other value
            // leaves it unsynced.
            productionOrderRow.ShouldSync = orderItem.toProduce == 1 ? true : false;

            return productionOrderRow;
        }

        /// <summary>
        /// Fills price, dates and tolerances from the request and commercial terms from the
        /// customer, and adds one delivery when the quantity is non-zero.
        /// </summary>
        private static SalesOrderRow GetSalesOrderRow(OdooOrderItem orderItem, (Customer customer, Destination destination, Bom bom) data, ErpDatabaseContainer dbContext)
        {
            SalesOrderRow salesOrderRow = new SalesOrderRow
            {
                CustomerReference = string.Empty,

                RowNumber = 0,

                Discount1 = 0,
                Discount2 = 0,

                RowDiscount1 = 0,
                RowDiscount2 = 0,

                IsClosed = false,
                IsDeleted = false,
            };

            var date = orderItem.ShippingDate;
            salesOrderRow.ShippingDate = date;
            salesOrderRow.OriginalDate = date;

            salesOrderRow.Quantity = orderItem.Quantity;
            salesOrderRow.Price = orderItem.Price;

            salesOrderRow.ToleranceType = orderItem.ToleranceType;
            // NULL tolerances stay null; set ones are widened from int to decimal, e.g. 10 becomes
            // 10m.
            salesOrderRow.UnderTolerancePercent = orderItem.UnderTolerancePercent != null ? (decimal?)orderItem.UnderTolerancePercent : null;
            salesOrderRow.OverTolerancePercent = orderItem.OverTolerancePercent != null ? (decimal?)orderItem.OverTolerancePercent : null;

            salesOrderRow.ProductId = data.bom.ProductId;
            // The customer's Discount2 fills the row's Discount1, and the customer's Discount1
            // fills RowDiscount1; a missing customer discount becomes 0.
            salesOrderRow.Discount1 = data.customer.Discount2 ?? 0;
            salesOrderRow.Discount2 = 0;
            salesOrderRow.RowDiscount1 = data.customer.Discount1 ?? 0;
            salesOrderRow.RowDiscount2 = 0;
            salesOrderRow.PaymentMethodId = data.customer.PaymentMethodId;
            salesOrderRow.CarriageTypeId = data.customer.CarriageTypeId;
            salesOrderRow.TransportTypeId = data.customer.TransportTypeId;
            salesOrderRow.DeadlineId = data.customer.DeadlineId;

            // The currency comes from the customer record; the request's CurrencyCode is not read
            // here.
            salesOrderRow.CurrencyId = data.customer.CurrencyId;
            // Takes the most recent non-deleted rate for that currency and falls back to 1 when
            // the currency has no rate.
            salesOrderRow.ExchangeRateValue = dbContext.ExchangeRates
                .Where(x => !x.IsDeleted && x.CurrencyId == salesOrderRow.CurrencyId)
                .OrderByDescending(x => x.Date)
                .Select(x => (decimal?)x.ExchangeRateValue)
                .FirstOrDefault() ?? 1;

            salesOrderRow.VatId = data.bom.Product.VatId;
            salesOrderRow.MeasureUnitId = data.bom.Product.MainMeasureUnitId;

            salesOrderRow.SalesAgentId = data.customer.SalesAgentId;
            salesOrderRow.SalesAgent2Id = data.customer.SalesAgent2Id;

            // Quantity is a plain int, so this only skips the delivery when the quantity is 0.
            if (!((int?)orderItem.Quantity).IsNullOrZero())
            {
                // FirstOrDefault on an int id returns 0 when nothing matches, so the default mode
                // is tried first, then any non-deleted mode, and 0 after both means there is none.
                int deliveryMode = dbContext.DeliveryModes
                    .Where(x => !x.IsDeleted && x.IsDefault)
                    .Select(x => x.Id).FirstOrDefault();

                if (((int?)deliveryMode).IsNullOrZero())
                {
                    deliveryMode = dbContext.DeliveryModes
                    .Where(x => !x.IsDeleted)
                    .Select(x => x.Id).FirstOrDefault();
                }
                if (((int?)deliveryMode).IsNullOrZero())
                {
                    throw new OdooExceptions($"Cannot create SalesOrderRow: Missing Delivery Mode");
                }

                // One delivery carries the whole quantity on the row's shipping date to the
                // request's destination.
                Delivery delivery = new Delivery
                {
                    Sequence = 0,

                    ShippingDate = salesOrderRow.ShippingDate,
                    OriginalDate = salesOrderRow.OriginalDate,
                    ShippingQuantity = orderItem.Quantity,
                    DestinationId = data.destination.Id,

                    CustomerReference = salesOrderRow.CustomerReference,

                    DeliveryModeId = deliveryMode,

                    IsDeleted = false,
                };
                salesOrderRow.Deliveries.Add(delivery);
            }

            return salesOrderRow;
        }

        /// <summary>
        /// Builds the next order document number from counter 128 and advances that counter in the
        /// tracked context; nothing is stored until the caller saves.
        /// </summary>
        private static string _getNextAvailableCode(ErpDatabaseContainer dbContext)
        {
            Counter counter = dbContext.Counters.Where(x => x.Id == 128).FirstOrDefault();
            if (counter == null)
            {
                throw new OdooExceptions("Missing Order Counter!");
            }
            var prefix = counter.Prefix;
            // With NextAvailableNumber 42, Padding 6 and no PaddingChar the number becomes
            // "000042"; a null Padding means no padding at all.
            var code = counter.NextAvailableNumber.ToString().PadLeft(counter.Padding.GetValueOrDefault(), string.IsNullOrEmpty(counter.PaddingChar) ? '0' : counter.PaddingChar[0]);
            var suffix = counter.Suffix;

            // A null prefix or suffix adds nothing, so prefix "OC" and no suffix give "OC000042".
            var finalCode = prefix + code + suffix;

            counter.NextAvailableNumber = counter.NextAvailableNumber + 1;

            return finalCode;
        }
    }

    /// <summary>
    /// Carries a list of validation messages in one throwable exception; GetOrders reads the list
    /// instead of Message.
    /// </summary>
    public class OdooExceptions : Exception
    {
        private List<OdooException> _exceptions;
        /// <summary>
        /// Created on first access, so Exceptions is never null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<OdooException> Exceptions
        {
            get
            {
                if (this._exceptions == null)
                {
                    this._exceptions = new List<OdooException>();
                }
                return this._exceptions;
            }
        }

        public OdooExceptions() : base() { }
        public OdooExceptions(List<OdooException> OdooExceptions)
        {
            Exceptions.AddRange(OdooExceptions);
        }
        public OdooExceptions(string message)
        {
            this.Add(message);
        }

        public void Add(string message)
        {
            this.Exceptions.Add(new OdooException(message));
        }
    }

    /// <summary>
    /// Holds one message in a Message property that hides Exception.Message; reading it through an
    /// OdooException reference gives the stored text, while a plain Exception reference gives the
    /// base message.
    /// </summary>
    public class OdooException : Exception
    {
        public string Message { get; set; }

        public OdooException(string message) : base()
        {
            this.Message = message;
        }
    }
}
