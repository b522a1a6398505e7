/*
 * Turns an order-status message from the production line into stock bookings for one production
 * order row. It derives the routing step's sequence, then builds IN, OUT and TOSTOCK transactions
 * and consumption transactions. It can also write a zero-quantity closure booking, or soft-delete
 * earlier bookings of the same event. _createOrderStatusProductTransaction runs its steps in a
 * fixed order and saves after each, so an early exit leaves the earlier steps stored. Validation
 * problems are not thrown but appended to the orderStatus errors, and the calling step inspects
 * those messages to decide whether to stop.
 */
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.ComboBoxItems;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ProductionOrderRowRoutingStatus = ERP.Database.ProductionOrderRowRoutingStatus;

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{
    public static partial class OrderStatusFunctions
    {
        #region Parse VelbeNor Data

        /// <summary>
        /// Gives the sequence used for the IN, OUT and TOSTOCK bookings: the laminator sequence
        /// from _parseLaminatorSequence, plus one when any non-deleted routing of the row runs on a
        /// machine in the corrugator group. Example: laminator sequence 2 with a corrugator routing
        /// present gives 3; without one it stays 2.
        /// </summary>
        private static async Task<int> _parseSequence(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            int corrugatorMachineGroupId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            // AsNoTracking fits here because the routings are only tested for existence and never
            // changed.
            bool hasCorrugator = await dbContext.ProductionOrderRowRoutings.AsNoTracking().Where(x => !x.IsDeleted && x.ProductionOrderRowId == productionOrderRowId && x.Machine.MachineGroupId == corrugatorMachineGroupId).AnyAsync();
            int standardSequence = await _parseLaminatorSequence(orderStatus, productionOrderRowId, dbContext);
            if (hasCorrugator)
            {
                ++standardSequence;
            }
            return standardSequence;
        }

        #endregion

        #region Process

        #region _clearProductTransaction

        /// <summary>
        /// Soft-deletes what was booked earlier for the same message event on this production order
        /// row: its transaction rows, their waste quantities, and each parent transaction left with
        /// no live rows. Returns true only when the save wrote something, so false also covers the
        /// case where nothing matched.
        /// </summary>
        public static async Task<bool> _clearProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId)
        {
            // The event id is compared as an integer against ExternalEventId.
            int orderExternalEventId = Convert.ToInt32(orderStatus.ProductionData.EventID);

            // Including ProductTransaction.ProductTransactionRows loads every sibling row of each
            // parent, which the parent check below needs; rows of other events keep their parent
            // alive.
            List<ProductTransactionRow> productTransactionRows = await dbContext.ProductTransactionRows.Include("ProductTransaction.ProductTransactionRows").Include("Product.ProductGroup").Where(x => !x.IsDeleted && x.ExternalEventId == orderExternalEventId && x.ProductionOrderRowId == productionOrderRowId).ToListAsync();
            foreach (ProductTransactionRow productTransactionRow in productTransactionRows)
            {
                productTransactionRow.IsDeleted = true;
            }

            // When no rows matched, the id list is empty and no waste quantities are found.
            List<int> productTransactionRowIds = productTransactionRows.Select(y => y.Id).ToList();
            List<WasteQuantity> wasteQuantities = await dbContext.WasteQuantities.Where(x => !x.IsDeleted && productTransactionRowIds.Contains(x.ProductTransactionRowId)).ToListAsync();

            foreach (WasteQuantity wasteQuantity in wasteQuantities)
            {
                wasteQuantity.IsDeleted = true;
            }

            // Runs after the rows were flagged in memory, so Any sees the new flags; a parent
            // shared by several rows is visited once per row, which only sets the same flag again.
            foreach (ProductTransaction productTransaction in productTransactionRows.Select(x => x.ProductTransaction).Where(x => !x.ProductTransactionRows.Any(y => !y.IsDeleted)))
            {
                productTransaction.IsDeleted = true;
            }

            return await dbContext.SaveChangesAsync() > 0;
        }

        #endregion

        #region _createOrderStatusProductTransaction

        /// <summary>
        /// Books one order-status message for a routing status in four steps: the IN, OUT and
        /// TOSTOCK transactions at the derived sequence, then the consumption transactions at the
        /// reservation sequence. A step ends the run only when its builder logged the matching
        /// missing-deposit error or the save returns -1; a null result for any other reason lets
        /// the next step run.
        /// </summary>
        private static async Task<bool> _createOrderStatusProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, int productionOrderRowRoutingStatusId)
        {
            // FirstAsync throws when the id does not exist; the includes load the machine and the
            // product's BOM graph, which the IN builder reads from this entity.
            ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus = await dbContext.ProductionOrderRowRoutingStatus.Include("Machine").Include("ProductionOrderRow.Product.Boms.BomComponents.BomRouting.Machine").FirstAsync(x => x.Id == productionOrderRowRoutingStatusId);
            int sequence = await _parseSequence(orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext);

            #region 0. Create IN Product Transaction

            ProductTransaction productTransaction = await _createOrderStatusINProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatus, sequence, productionOrderRowRoutingStatusId);
            if (productTransaction == null)
            {
                // Only this message stops the run; a null from another validation, such as a
                // missing product, lets the OUT step proceed.
                if (orderStatus.Errors.Any(x => x.Message == "OrderStatusProductTransactions: INProductTransaction missing deposit"))
                {
                    return false;
                }
            }
            else
            {
                // Only an entity the context already tracks as Added goes through Add; one in any
                // other state is left to the save as it is.
                if (dbContext.Entry(productTransaction).State == System.Data.Entity.EntityState.Added)
                {
                    dbContext.ProductTransactions.Add(productTransaction);
                }
                // A -1 result stops the run; rows saved by earlier steps stay stored.
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    return false;
                }
            }

            #endregion

            #region 1. Create OUT Product Transactions

            ProductTransaction productTransactionSecond = await _createOrderStatusOUTProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatus, sequence, productionOrderRowRoutingStatusId);
            if (productTransactionSecond == null)
            {
                // Same rule as the IN step, keyed on the OUT message.
                if (orderStatus.Errors.Any(x => x.Message == "OrderStatusProductTransactions: OUTProductTransaction missing deposit"))
                {

                    return false;
                }
            }
            else
            {
                if (dbContext.Entry(productTransactionSecond).State == System.Data.Entity.EntityState.Added)
                {
                    dbContext.ProductTransactions.Add(productTransactionSecond);
                }
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    return false;
                }
            }

            #endregion

            #region 2. Create TOSTOCK Product Transaction

            ProductTransaction productTransactionThird = await _createOrderStatusTOSTOCKProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatus, sequence, productionOrderRowRoutingStatusId);
            if (productTransactionThird == null)
            {
                // Same rule again, keyed on the TOSTOCK message.
                if (orderStatus.Errors.Any(x => x.Message == "OrderStatusProductTransactions: TOSTOCKProductTransaction missing deposit"))
                {
                    return false;
                }
            }
            else
            {
                if (dbContext.Entry(productTransactionThird).State == System.Data.Entity.EntityState.Added)
                {
                    dbContext.ProductTransactions.Add(productTransactionThird);
                }
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    return false;
                }
            }

            #endregion

            #region 3. Create Product Transaction Rows for Consumption

            // Consumption uses its own sequence from _parseSequenceForReservations rather than the
            // corrugator-adjusted one above.
            int reservationSequence = await _parseSequenceForReservations(orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext);
            List<ProductTransaction> productTransactions = await _createConsumptionProductTransactions(dbContext, orderStatus, productionOrderRowRoutingStatus, reservationSequence, productionOrderRowRoutingStatusId);
            // A null or empty list skips the save; all transactions of this step are written in
            // one save.
            if (productTransactions != null && productTransactions.Any())
            {
                foreach (ProductTransaction productTransactionFourth in productTransactions)
                {
                    if (dbContext.Entry(productTransactionFourth).State == System.Data.Entity.EntityState.Added)
                    {
                        dbContext.ProductTransactions.Add(productTransactionFourth);
                    }
                }
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    return false;
                }
            }

            #endregion

            // Reaching here means no step aborted, even if some of them booked nothing.
            return true;
        }

        #endregion

        #region _closeProduction

        /// <summary>
        /// Takes the product from the routing status's production order row, which must be loaded
        /// along with the machine.
        /// </summary>
        private static async Task<bool> _closeProduction(int productionOrderRowId, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            return await _closeProduction(productionOrderRowId, productionOrderRowRoutingStatus.ProductionOrderRow.ProductId, productionOrderRowRoutingStatus, orderStatus, dbContext);
        }

        /// <summary>
        /// Writes the closure booking after two checks, skipped on machines of the
        /// LaminatorVelbeNorExit group: a last machine closes only a finished good, and the machine
        /// must have a non-deleted output mapping for the product's material under the OrderStatus
        /// treatment. A missing product skips both checks. Each failure adds an error and returns
        /// false.
        /// </summary>
        private static async Task<bool> _closeProduction(int productionOrderRowId, int productId, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            Product relatedProduct = await dbContext.Products.Where(x => x.Id == productId).Include("ProductGroup.Material").FirstOrDefaultAsync();
            int orderStatusId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineMaterialsMovementTreatments:OrderStatus");

            if (productionOrderRowRoutingStatus.Machine.MachineGroupId != AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:LaminatorVelbeNorExit"))
            {
                if (relatedProduct != null)
                {
                    // Validation - trying to stock finished good
                    if (orderStatus.IsLastMachine && relatedProduct.ProductGroup.Material.ProductTypeId != ProductGroupProductTypes.FinishedGood)
                    {
                        orderStatus.AddError("OrderStatusProductTransaction: machine not finished good");
                        return false;
                    }

                    // Validation - machine not producing such material
                    if (!await dbContext.MachinesMaterials.Where(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.MaterialId == relatedProduct.ProductGroup.MaterialId && x.MovementTreatmentId == orderStatusId && x.IsInputMaterial == false && !x.IsDeleted).AnyAsync())
                    {
                        // IsInputMaterial false above means the material has to be listed as an
                        // output of this machine.
                        orderStatus.AddError(string.Format("OrderStatusProductTransaction: machine not producing such material, ProductionOrderRowRoutingStatusId: {0}, ProductId: {1}, orderStatusId: {2}",  productionOrderRowRoutingStatus.Id, relatedProduct.Id, orderStatusId));
                        return false;
                    }
                }
            }



            // The closure is booked for the product of the production order row loaded on the
            // routing status, in the step's output transaction (isProductMachineOutput true).
            ProductTransaction newPT = await _createOrderStatusProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatus, productionOrderRowRoutingStatus.ProductionOrderRow.ProductId, true);

            if (newPT == null)
            {
                orderStatus.AddError(string.Format("OrderStatusProductTransaction: ProductTransaction null, ProductionOrderRowRoutingStatusId: {0}, ProductId: {1}, orderStatusId: {2}", productionOrderRowRoutingStatus.Id, relatedProduct.Id, orderStatusId));

                return false;
            }

            if (dbContext.Entry(newPT).State == System.Data.Entity.EntityState.Added)
            {
                dbContext.ProductTransactions.Add(newPT);
            }

            // Only -1 from the save counts as failure; a save that writes nothing still returns
            // true.
            return await dbContext.SaveChangesAsync() == -1 ? false : true;
        }

        #endregion

        #region _createOrderStatusProductTransaction (closure)

        /// <summary>
        /// The closure booking of a product: a row of quantity 0 marked as closure in the step's output (or input)
        /// transaction. Null when the product or the machine's deposit is missing.
        /// </summary>
        private static async Task<ProductTransaction> _createOrderStatusProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int productId, bool isProductMachineOutput)
        {
            Product product = await dbContext.Products.Include("ProductGroup.Material").Where(x => x.Id == productId).FirstOrDefaultAsync();
            if (product == null)
            {
                return null;
            }

            ProductTransaction productTransaction = await _getProductTransaction(productionOrderRowRoutingStatus, product, isProductMachineOutput, dbContext);
            if (productTransaction == null)
            {
                return null;
            }

            ProductTransactionRow productTransactionRow = await _getProductTransactionRow(productTransaction, product, productionOrderRowRoutingStatus, decimal.Zero, orderStatus, dbContext);
            // The flag reaches the database with the caller's next save.
            productTransactionRow.IsClosure = true;
            return productTransaction;
        }

        #endregion

        #region _createOrderStatusINProductTransaction
        /// <summary>
        /// Builds the input transaction for the step. It finds the product made at the previous
        /// sequence, validates it, and books negative rows against the valid stock products until
        /// the reported quantity, divided by the scale, is used up. Each failed check returns null
        /// with an error; only the missing-deposit error makes the caller stop.
        /// </summary>
        private static async Task<ProductTransaction> _createOrderStatusINProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int sequence, int productionOrderRowRoutingStatusId)
        {
            int orderStatusId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineMaterialsMovementTreatments:OrderStatus");
            // Input comes from the step before this one: sequence 3 reads the BOM product of
            // sequence 2.
            int inputSequence = sequence - 1;
            Bom bom = productionOrderRowRoutingStatus.ProductionOrderRow.Product.Boms.FirstOrDefault(x => !x.IsDeleted);
            // Components without a routing sort first, as sequence 0; a product without a live BOM
            // gives null, which is what _getScale then receives.
            List<BomComponent> bomComponents = bom == null ? null : bom.BomComponents.Where(x => !x.IsDeleted).OrderBy(x => x.BomRouting == null ? 0 : x.BomRouting.Sequence).ToList();
            bool toStock;

            int productId = await _getBomProductBySequence(productionOrderRowRoutingStatusId, inputSequence, dbContext);

            // 0 means no BOM product was found for the previous sequence.
            if (productId == 0)
            {
                orderStatus.AddError("OrderStatusProductTransactions: INProductTransaction missing Product, smoe machine got added in VelbeNor");
                return null;
            }

            Product productINProductTransaction = await dbContext.Products.Include("ProductGroup.Material").Where(x => x.Id == productId).FirstOrDefaultAsync();
            Product product = productINProductTransaction;

            // A finished good may be consumed as input only at the last machine.
            if (!orderStatus.IsLastMachine && product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood)
            {
                orderStatus.AddError("OrderStatusProductTransactions: INProductTransaction product is finished good and is not last machine");
                return null;
            }

            // Validation - machine not producing such material
            if (!await dbContext.MachinesMaterials.Where(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.MaterialId == product.ProductGroup.MaterialId && x.MovementTreatmentId == orderStatusId && x.IsInputMaterial && !x.IsDeleted).AnyAsync())
            {
                // Here the mapping must be an input one (IsInputMaterial true), unlike the output
                // check in _closeProduction.
                orderStatus.AddError("OrderStatusProductTransactions: INProductTransaction machine not producing such material");
                return null;
            }

            // false selects the step's input transaction; its DepositId drives the to-stock
            // decision and the stock lookup below.
            ProductTransaction productTransaction = await _getProductTransaction(productionOrderRowRoutingStatus, product, false, dbContext);
            if(productTransaction == null)
            {
                orderStatus.AddError("OrderStatusProductTransactions: INProductTransaction missing deposit");
                return null;
            }

            // Decides whether the reported ToStockQuantity is added to the quantity consumed.
            toStock = await _shouldConsiderToStockQuantity(dbContext, product, inputSequence, productionOrderRowRoutingStatus, productTransaction.DepositId);

            decimal scale = _getScale(orderStatus, bomComponents, sequence, true);
            // Every reported quantity is converted to int and added, then the sum is divided by
            // the scale and rounded up. Example: good 1000, setup 20, run 30, waste-before 0,
            // from-stock 0 and a counted to-stock of 50 give 1100; with scale 4 that is 275.
            decimal orderStatusQuantity = Math.Ceiling((Convert.ToInt32(orderStatus.ProductionData.GoodQuantity) + Convert.ToInt32(orderStatus.ProductionData.SetupWasteQuantity) + Convert.ToInt32(orderStatus.ProductionData.RunWasteQuantity) + Convert.ToInt32(orderStatus.ProductionData.WasteBeforeQuantity) + Convert.ToInt32(orderStatus.ProductionData.FromStockQuantity) + (toStock ? Convert.ToInt32(orderStatus.ProductionData.ToStockQuantity) : 0)) / scale);
            List<ValidProduct> products = await _getValidProductsINProductTransaction(dbContext, product, inputSequence, productionOrderRowRoutingStatus, productTransaction.DepositId);
            List<ProductTransactionRow> createdProductTransactionRow = new List<ProductTransactionRow>();

            // Rows are booked in the order of the valid product list, so earlier products are
            // drawn down first.
            foreach (ValidProduct validProduct in products)
            {
                // Balance as of the transaction's document date.
                decimal productQuantity = await validProduct.GetBalance(dbContext, productTransaction.DocumentDate);

                if (productQuantity > decimal.Zero && orderStatusQuantity > decimal.Zero)
                {
                    // Takes the smaller of what is still needed and what this product holds,
                    // rounded up, so a balance of 199.5 against a need of 275 books 200. Example:
                    // balances 200 and 100 yield rows of -200 and -75; a need larger than all
                    // balances leaves the rest unbooked.
                    decimal mainQuantity = orderStatusQuantity > productQuantity ? productQuantity : orderStatusQuantity;
                    mainQuantity = Math.Ceiling(mainQuantity);

                    if (mainQuantity > decimal.Zero)
                    {
                        // The negative quantity makes the row a withdrawal from stock.
                        ProductTransactionRow productTransactionRow = await _getProductTransactionRow(productTransaction, validProduct.Product, productionOrderRowRoutingStatus, -mainQuantity, orderStatus, dbContext);
                        if (productTransactionRow != null)
                        {
                            createdProductTransactionRow.Add(productTransactionRow);
                        }
                        // The remaining need drops even when no row came back.
                        orderStatusQuantity -= mainQuantity;
                    }
                }
            }

            // Waste is spread over the rows just created, using the same scale as the quantities.
            await _assignWasteReasons(dbContext, createdProductTransactionRow, products, orderStatus, scale);

            // Returned even when no row was created.
            return productTransaction;
        }

        /// <summary>
        /// Turns the message's waste reasons into WasteQuantity records and spreads them over the
        /// created rows. Rows of products that have no reservation in the valid product list go
        /// first; rows of reserved products get whatever is left. A product listed even once with a
        /// reservation counts as reserved for all its rows. Saves once at the end, and only when
        /// some waste reason matched.
        /// </summary>
        private static async Task _assignWasteReasons(ErpDatabaseContainer dbContext, List<ProductTransactionRow> createdProductTransactionRow, List<ValidProduct> products, DRDataTransferOutOrderStatus orderStatus, decimal scale)
        {
            if (orderStatus.ProductionData != null && orderStatus.ProductionData.WasteReasons != null)
            {
                List<WasteQuantity> wasteQuantities = await _getWasteQuantities(dbContext, orderStatus, scale);

                if (wasteQuantities.Any())
                {
                    List<int> reservationProducts = products.Where(x => x.ReservationRowId != null).Select(x => x.Product.Id).Distinct().ToList();

                    foreach (ProductTransactionRow productTransactionRow in createdProductTransactionRow.Where(x => !reservationProducts.Contains(x.ProductId)))
                    {
                        _assignWasteQuantities(dbContext, wasteQuantities, productTransactionRow);
                    }

                    // Assignment removes fully used entries from the shared list, so the reserved
                    // pass runs only while waste is left.
                    if (wasteQuantities.Any())
                    {
                        foreach (ProductTransactionRow productTransactionRow in createdProductTransactionRow.Where(x => reservationProducts.Contains(x.ProductId)))
                        {
                            _assignWasteQuantities(dbContext, wasteQuantities, productTransactionRow);
                        }
                    }

                    await dbContext.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Fills one row with waste up to its absolute quantity: whole entries largest first, then
        /// one entry split to use up the rest. Fully used entries leave the shared list; a split
        /// entry keeps its remainder for the next row. Example: a row of -100 with waste 60, 30 and
        /// 50 takes 60 and 30, then 10 split off the 50, leaving 40.
        /// </summary>
        private static void _assignWasteQuantities(ErpDatabaseContainer dbContext, List<WasteQuantity> wasteQuantities, ProductTransactionRow productTransactionRow)
        {
            decimal rowQuantity = Math.Abs(productTransactionRow.MainQuantity);

            // ToList takes a snapshot, so entries can be removed from the list inside the loop.
            foreach (WasteQuantity wasteQuantity in wasteQuantities.OrderByDescending(x => x.Quantity).ToList())
            {
                if (wasteQuantity.Quantity <= rowQuantity)
                {
                    wasteQuantity.ProductTransactionRowId = productTransactionRow.Id;
                    dbContext.WasteQuantities.Add(wasteQuantity);
                    wasteQuantities.Remove(wasteQuantity);
                    rowQuantity -= wasteQuantity.Quantity;
                }
            }

            // The split entry is the first one in list order above the remaining capacity; when
            // the row is already full, the split piece has quantity 0.
            if (wasteQuantities.Any() && wasteQuantities.Any(x => x.Quantity > rowQuantity))
            {
                WasteQuantity wasteQuantity = wasteQuantities.First(x => x.Quantity > rowQuantity);

                decimal remainingQuantity = wasteQuantity.Quantity - rowQuantity;

                WasteQuantity newWasteQuantity = new WasteQuantity()
                {
                    ProductTransactionRowId = productTransactionRow.Id,
                    Quantity = rowQuantity,
                    WasteReasonId = wasteQuantity.WasteReasonId
                };

                wasteQuantity.Quantity = remainingQuantity;
                dbContext.WasteQuantities.Add(newWasteQuantity);
            }
        }

        /// <summary>
        /// Maps each reported waste reason to a non-deleted WasteReason by description, falling
        /// back to type; unmatched reasons are dropped. Quantities are divided by the scale and
        /// rounded up, so 45 with scale 4 gives 12. The records are new and are added to the
        /// context only when assigned to a row.
        /// </summary>
        private static async Task<List<WasteQuantity>> _getWasteQuantities(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, decimal scale)
        {
            List<WasteQuantity> wasteQuantities = new List<WasteQuantity>();
            foreach (DRDataTransferOutOrderStatusProductionDataWasteReason VelbeNorWasteReason in orderStatus.ProductionData.WasteReasons)
            {
                WasteReason wasteReason = await dbContext.WasteReasons.Where(x => x.Description == VelbeNorWasteReason.Reason && !x.IsDeleted).FirstOrDefaultAsync();
                if(wasteReason == null)
                {
                    wasteReason = await dbContext.WasteReasons.Where(x => x.Type == VelbeNorWasteReason.Type && !x.IsDeleted).FirstOrDefaultAsync();
                }
                if (wasteReason != null)
                {
                    decimal wasteQuantity = Math.Ceiling((decimal)VelbeNorWasteReason.Quantity / scale);

                    wasteQuantities.Add(new WasteQuantity()
                    {
                        WasteReasonId = wasteReason.Id,
                        Quantity = wasteQuantity
                    });
                }
            }

            return wasteQuantities;
        }

        #endregion

        #endregion
    }
}
