/*
 * Turns one order-status message for a machine's routing step into stock movement documents. There
 * are three kinds: consumption of reserved components, output of the product made at the step, and
 * input returned to stock before the machine. All three share _getProductTransaction, which finds
 * or starts one document per day, machine, transaction type and deposit. Rows are then appended
 * with _getProductTransactionRow. The output and to-stock paths pick the product from the BOM step
 * through _getBomProductBySequence, and use _getScale to divide the reported count by the BOM
 * routing ratios. Problems are reported through orderStatus.AddError, and the method that found
 * them returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Database.Models;
using ERP.Domain.Components;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.Dto;
using ERP.Domain.Dto.Queries.Warehouse.Deposits;
using ERP.Domain.Dto.Queries.Warehouse.Productions.ProductionOrders;
using ERP.Domain.Dto.Queries.Warehouse.ProductTransactions;
using ERP.Domain.Dto.Queries.Warehouse.TransactionTypes;
using ERP.Domain.Dto.WizardProcedure.Dto;
using ERP.Domain.Helpers;
using ERP.Domain.Services.Interfaces;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.Dto;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.Queries;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.ReservationsRows.Queries;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.ReservationsRows.Queries.Dto;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Commands;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Dto;
using ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Queries;
using ERP.Domain.Utilities.MathExtensions;
using Newtonsoft.Json;
using ProductionOrderRowRoutingStatus = ERP.Database.ProductionOrderRowRoutingStatus;

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus;

public static partial class OrderStatusFunctions
{
    /// <summary>
    /// Builds negative consumption rows for every reservation row of the production order row at
    /// the given sequence whose product group enables order-status unloads. Rows that land on the
    /// same deposit share one transaction. Returns an empty list when no consumption transaction
    /// type code is configured.
    /// </summary>
    private static async Task<List<ProductTransaction>> _createConsumptionProductTransactions(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int sequence, int productionOrderRowRoutingStatusId)
    {
        var productTransactions = new List<ProductTransaction>();

        // Resolve deposit location type IDs
        var preMachineId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:PreMachine");
        var postMachineId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:PostMachine");

        var transactionTypeCode = AppSettings.GetValue<string>("Advanced.Serialization.VelbeNor.Interfaces.DrOutput.OrderStatus.AutomaticConsumptionTransactionTypeCode");
        if (string.IsNullOrWhiteSpace(transactionTypeCode))
        {
            return productTransactions;
        }
        
        // When no live transaction type has the configured code this is 0, and
        // _getProductTransaction then falls back to the default order-status type for input
        // movements.
        var transactionTypeId = await dbContext.TransactionTypes
            .Where(x => !x.IsDeleted && x.Code == transactionTypeCode)
            .Select(x => x.Id).FirstOrDefaultAsync();
        
        // Include loads Product.ProductGroup eagerly, because the loop reads its DecimalsNumber
        // for rounding.
        var reservationRows = dbContext.ReservationRows
            .Where(x=> !x.IsDeleted)
            .Where(x => x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId)
            .Where(x=>x.Sequence == sequence)
            .Where(x=>x.Product.ProductGroup.EnableOrderStatusUnloads)
            .Include(nameof(ReservationRow.Product) + "." + nameof(Product.ProductGroup))
            .ToList();

        foreach (var reservationRow in reservationRows)
        {
            // This lookup does not depend on the reservation row, so every iteration resolves the
            // same deposit: the first live location on the machine of either pre- or post-machine
            // type.
            var depositId = await dbContext.DepositLocations
                .Where(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && (x.LocationTypeId == preMachineId || x.LocationTypeId == postMachineId))
                .Where(x=> !x.IsDeleted)
                .Select(x => x.DepositId).FirstOrDefaultAsync();
            
            if (((int?)depositId).IsNullOrZero())
            {
                continue;
            }

            // Reusing a transaction already in the list puts all rows for one deposit into one
            // document. The explicit depositId stops _getProductTransaction from choosing a
            // deposit by location type.
            var productTransaction = productTransactions.FirstOrDefault(x => x.DepositId == depositId) ?? await _getProductTransaction(productionOrderRowRoutingStatus, null, false,dbContext, depositId, transactionTypeId);

            if (productTransaction == null)
            {
                continue;
            }
            
            // The production order row's total quantity is the denominator that turns each
            // reservation row's MainQuantity into a per-unit amount.
            var reservationRowQuantity  = dbContext.ProductionOrderRows
                .Where(x => x.Id == productionOrderRowRoutingStatus.ProductionOrderRowId)
                .Select(x => x.Quantity)
                .FirstOrDefault();
            
            // GoodQuantity goes through Convert.ToInt32 before use, so the produced count is a
            // whole number.
            var coefficient =  (decimal)Convert.ToInt32(orderStatus.ProductionData.GoodQuantity);
            // Example: MainQuantity 50, order row quantity 200 and 40 good pieces give 50 / 200 *
            // 40 = 10. This is rounded away from zero to the group's decimals and negated to -10,
            // so the movement lowers stock.
            var quantity = Math.Round(reservationRow.MainQuantity / reservationRowQuantity * coefficient, reservationRow.Product.ProductGroup.DecimalsNumber, MidpointRounding.AwayFromZero) * (-1);
            await _getProductTransactionRow(productTransaction, reservationRow.Product, productionOrderRowRoutingStatus, quantity, orderStatus, dbContext);

            // A transaction reused for several reservation rows is added to the result only once.
            if (!productTransactions.Contains(productTransaction))
            {
                productTransactions.Add(productTransaction);
            }
        }

        return productTransactions;
    }

    /// <summary>
    /// Builds the output row for the product the machine made at this step, using the machine's
    /// post-machine deposit. Returns null after recording an error when the product, the
    /// machine-material setup or the deposit is missing.
    /// </summary>
    private static async Task<ProductTransaction> _createOrderStatusOUTProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int sequence, int productionOrderRowRoutingStatusId)
    {
        var orderStatusId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineMaterialsMovementTreatments:OrderStatus");
        // Only components tied to a routing are kept, ordered by routing sequence; this list feeds
        // _getScale.
        var bomComponents = productionOrderRowRoutingStatus.ProductionOrderRow.Product.Boms.FirstOrDefault(x=> !x.IsDeleted)?.BomComponents.Where(x=> !x.IsDeleted && x.BomRoutingId.HasValue).OrderBy(x => x.BomRouting.Sequence).ToList();

        var productId = await _getBomProductBySequence(productionOrderRowRoutingStatusId, sequence, dbContext);
        // On the last machine the product is the production order row's own product, not the BOM
        // component at this sequence.
        if (orderStatus.IsLastMachine)
        {
            productId = productionOrderRowRoutingStatus.ProductionOrderRow.ProductId;
        }
        
        if (productId == 0)
        {
            orderStatus.AddError("OrderStatusProductTransactions: OUTProductTransaction missing Product, smoe machine got added in VelbeNor");
            return null;
        }
        
        var product = await dbContext.Products
            .Include("ProductGroup.Material")
            .Where(x => x.Id == productId).FirstOrDefaultAsync();

        // A finished good may only be reported as output by the last machine.
        if (!orderStatus.IsLastMachine && product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood)
        {
            orderStatus.AddError("OrderStatusProductTransactions: OUTProductTransaction product is finished good and is not last machine");
            return null;
        }

        // The machine must have a live output (non-input) material entry for this material with
        // the order-status movement treatment.
        if (! await dbContext.MachinesMaterials.AnyAsync(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.MaterialId == product.ProductGroup.MaterialId && x.MovementTreatmentId == orderStatusId && (!x.IsInputMaterial) && !x.IsDeleted))
        {
            orderStatus.AddError("OrderStatusProductTransactions: OUTProductTransaction machine not producing such material");
            return null;
        }
        
        // Passing true selects the post-machine deposit and the output order-status transaction
        // type.
        var productTransaction = await _getProductTransaction(productionOrderRowRoutingStatus, product, true,  dbContext);

        if (productTransaction == null)
        {
            orderStatus.AddError("OrderStatusProductTransactions: OUTProductTransaction missing deposit");
            return null;
        }

        var scale = _getScale(orderStatus, bomComponents, sequence, false);

        // Example: the only routing after this step turns 1 sheet into 2 pieces, so scale is 2.
        // Then 100 good pieces give Math.Ceiling(100 / 2) = 50. Ceiling rounds any fraction up.
        var quantity = Math.Ceiling(Convert.ToInt32(orderStatus.ProductionData.GoodQuantity) / scale);
        
        await _getProductTransactionRow(productTransaction, product, productionOrderRowRoutingStatus, quantity, orderStatus, dbContext);

        return productTransaction;
    }

    /// <summary>
    /// Builds the row that returns unused input of this step to stock at the machine's pre-machine
    /// deposit. The input is the BOM product of the previous sequence. The transaction is returned
    /// even when no row was added.
    /// </summary>
    private static async Task<ProductTransaction> _createOrderStatusTOSTOCKProductTransaction(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int sequence, int productionOrderRowRoutingStatusId)
    {
        var orderStatusId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineMaterialsMovementTreatments:OrderStatus");
        // For sequence 1 this is 0, which _getBomComponent resolves to the first component without
        // a routing.
        var inputSequence = sequence - 1;
        // Unlike the output path, components without a routing are kept here; they sort as
        // sequence 0.
        var bomComponents = productionOrderRowRoutingStatus.ProductionOrderRow.Product.Boms.FirstOrDefault(x => !x.IsDeleted)?.BomComponents.Where(x => !x.IsDeleted).OrderBy(x => x.BomRouting?.Sequence ?? 0).ToList();
        var productId = await _getBomProductBySequence(productionOrderRowRoutingStatusId, inputSequence, dbContext);
        if (productId == 0)
        {
            orderStatus.AddError("OrderStatusProductTransactions: TOSTOCKProductTransaction missing Product, smoe machine got added in VelbeNor");
            return null;
        }
        
        var product = await dbContext.Products
            .Include("ProductGroup.Material")
            .Where(x => x.Id == productId).FirstOrDefaultAsync();
        
        if (!orderStatus.IsLastMachine && product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood)
        {
            orderStatus.AddError("OrderStatusProductTransactions: OUTProductTransaction product is finished good and is not last machine");
            return null;
        }
        
        // Here the machine must list the material as input with the order-status treatment.
        if (!await dbContext.MachinesMaterials.AnyAsync(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.MaterialId == product.ProductGroup.MaterialId && x.MovementTreatmentId == orderStatusId && x.IsInputMaterial && !x.IsDeleted))
        {
            orderStatus.AddError("OrderStatusProductTransactions: TOSTOCKProductTransaction machine not producing such material");
            return null;
        }
        
        
        // Passing false selects the pre-machine deposit and the input order-status transaction
        // type.
        var productTransaction = await _getProductTransaction(productionOrderRowRoutingStatus, product, false,  dbContext);

        if (productTransaction == null)
        {
            orderStatus.AddError("OrderStatusProductTransactions: TOSTOCKProductTransaction missing deposit");
            return null;
        }

        var shouldConsider = await _shouldConsiderToStockQuantity(dbContext, product, inputSequence,  productionOrderRowRoutingStatus, productTransaction.DepositId);
        // The current sequence is passed, not inputSequence, with isInputMaterial true, so the
        // scale includes this step's own NumberOut / NumberIn ratio.
        var scale = _getScale(orderStatus, bomComponents, sequence, true);
        
        // When the to-stock quantity is not to be considered, the count is 0 and the quantity is
        // 0.
        var quantity = Math.Ceiling((shouldConsider ? Convert.ToInt32(orderStatus.ProductionData.ToStockQuantity) : 0) / scale);

        // A row is only added for a positive quantity. Its Description3 replaces the product's,
        // which marks the row as a to-stock movement.
        if (quantity > decimal.Zero)
        {
            var productTransactionRow = await _getProductTransactionRow(productTransaction, product, productionOrderRowRoutingStatus, quantity, orderStatus, dbContext);
            productTransactionRow.Description3 = _toStockMovementsDescription3;
        }
        
        return productTransaction;
    }

    /// <summary>
    /// Lists reservation rows on the input-sequence machines for the product's material that pass
    /// the quantity checks in the query. Each result pairs the production order row with the
    /// reservation row.
    /// </summary>
    public static async Task<List<ValidProduct>> _getValidProductsINProductTransaction(ErpDatabaseContainer dbContext, Product product, int inputSequence, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int depositId)
    {
        // Besides the material, input and sequence filters, a reservation row is kept only if all
        // of these hold. Its order row must have a live routing status on the machine with no
        // transaction at this deposit, and one of those statuses must have an inventory-increasing
        // transaction. Its summed quantities must be positive. Done quantity times NumberOut,
        // summed, must exceed both r.Quantity and the smaller of the summed quantities and the
        // first live automatic consumption MaxQuantity plus r.Quantity.
        return await dbContext.MachinesMaterials
            .Where(x => x.MaterialId == product.ProductGroup.MaterialId && x.IsInputMaterial && x.Machine.Sequence == inputSequence && x.MovementTreatmentId == 2 && !x.IsDeleted) //OrderStatusTreatment = 2 sequenza nel db e mi prendo il treatment di input per la sequenza passata dal VelbeNor - 1
            .SelectMany(x => x.Machine.ReservationRows.Where(r => !r.IsDeleted && r.ProductionOrderRow.ProductionOrderRowRoutingStatus.Where(prrs => !prrs.IsDeleted && prrs.MachineId == x.MachineId && !prrs.ProductTransactions.Any(pt => !pt.IsDeleted && pt.DepositId == depositId)).Any(prrs => prrs.ProductTransactions.Any(pt => !pt.IsDeleted && pt.TransactionType.InventoryEffectType == InventoryEffectTypes.Increase)) && x.Product.ProductGroup.MaterialId == product.ProductGroup.MaterialId && x.WorkPhaseId == productionOrderRowRoutingStatus.WorkPhaseId && x.MachineId == productionOrderRowRoutingStatus.MachineId && (r.MainQuantity + r.SecondaryQuantity + r.TertiaryQuantity + r.QuaternaryQuantity + r.ScrapQuantity) > 0 && x.ProductionOrderRow.ProductionOrderRowRoutingStatus.Sum(prrs => prrs.QuantityDone * prrs.BomRouting.NumberOut) > r.Quantity && x.ProductionOrderRow.ProductionOrderRowRoutingStatus.Sum(prrs => prrs.QuantityDone * prrs.BomRouting.NumberOut) > (r.MainQuantity + r.SecondaryQuantity + r.TertiaryQuantity + r.QuaternaryQuantity + r.ScrapQuantity < x.Product.AutomaticConsumptions.Where(ac => !ac.IsDeleted).Select(ac => ac.MaxQuantity).FirstOrDefault() + r.Quantity ? r.MainQuantity + r.SecondaryQuantity + r.TertiaryQuantity + r.QuaternaryQuantity + r.ScrapQuantity : x.Product.AutomaticConsumptions.Where(ac => !ac.IsDeleted).Select(ac => ac.MaxQuantity).FirstOrDefault() + r.Quantity)).Select(r => new ValidProduct {ProductionOrderRowId = r.ProductionOrderRowId, ReservationRowId = r.Id }))
            .ToListAsync();
    }

    /// <summary>
    /// Finds the existing document for the routing status's day, machine, transaction type and
    /// deposit, or starts a new one with a fresh document number. Returns null when no deposit can
    /// be resolved.
    /// </summary>
    private static async Task<ProductTransaction> _getProductTransaction(ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus,
        Product? product, bool isProductMachineOutput, ErpDatabaseContainer dbContext,
        int? depositId = 0, int? customTransactionTypeId = null)
    {
        var preMachineId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:PreMachine");
        var postMachineId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:PostMachine");

        var productTransaction = new ProductTransaction();
        // A null or zero custom type means the default order-status type, chosen by input or
        // output direction.
        var transactionTypeId = customTransactionTypeId ?? 0;
        if (((int?)transactionTypeId).IsNullOrZero())
        {
            transactionTypeId = await dbContext.GetOrderStatusTransactionTypeId(isProductMachineOutput);
        }
        
        // With no deposit given, output uses the machine's post-machine location and input uses
        // its pre-machine location; if neither is configured the result is null.
        if (depositId.IsNullOrZero())
        {
            if (depositId.IsNullOrZero())
            {
                var locationTypeId = isProductMachineOutput ? postMachineId : preMachineId;
                depositId = await dbContext.DepositLocations.Where(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.LocationTypeId == locationTypeId && !x.IsDeleted).Select(x => x.DepositId).FirstOrDefaultAsync();
            }

            if (depositId.IsNullOrZero())
            {
                return null;
            }
        }

        // The production data end time wins over the routing end time, and the time of day is
        // dropped. An evening end time still maps to midnight of that same day.
        var dateTime = (productionOrderRowRoutingStatus.ProductionDataEndTime ?? productionOrderRowRoutingStatus.EndTime);
        var date = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);

        // Returning the existing document with its rows loaded means later rows for that day are
        // appended to it, and numbered after the rows already there.
        var alreadyExisting = await dbContext.ProductTransactions.AnyAsync(x => x.DocumentDate == date && x.MachineId == productionOrderRowRoutingStatus.MachineId && x.TransactionTypeId == transactionTypeId && x.DepositId == depositId && !x.IsDeleted);
        if (alreadyExisting)
        {
            var existingProductTransaction = await dbContext.ProductTransactions.Include(nameof(productTransaction.ProductTransactionRows)).Where(x => x.DocumentDate == date && x.MachineId == productionOrderRowRoutingStatus.MachineId && x.TransactionTypeId == transactionTypeId && x.DepositId == depositId && !x.IsDeleted).FirstAsync();
            return existingProductTransaction;
        }
        
        
        // The new transaction is only filled in here; nothing in this method adds it to dbContext.
        productTransaction.TransactionTypeId = transactionTypeId;
        productTransaction.DocumentDate = date;
        productTransaction.DepositId = depositId.GetValueOrDefault();
        productTransaction.MachineId = productionOrderRowRoutingStatus.MachineId;
        productTransaction.DocumentNumber = await productTransaction.GetDocumentNumber();
        return productTransaction;
    }
    
    /// <summary>
    /// Appends one row for the product and quantity to the transaction, copying the product's
    /// descriptive fields. The row is returned so callers can adjust it.
    /// </summary>
    private static async Task<ProductTransactionRow> _getProductTransactionRow(ProductTransaction productTransaction, Product product, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, decimal quantity, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
    {
        var externalEventId = Convert.ToInt32(orderStatus.ProductionData.EventID);
        var productTransactionRow = new ProductTransactionRow();
        productTransactionRow.ProductTransaction = productTransaction;
        // Pallet movement rows are not counted. With three existing rows, one of them a pallet
        // movement, the new row gets number 3.
        productTransactionRow.RowNumber = productTransaction.ProductTransactionRows.Where(x => !x.IsPalletMovement).Count() + 1;
        productTransactionRow.ProductId = product.Id;
        productTransactionRow.Description1 = product.Description1;
        productTransactionRow.Description2 = product.Description2;
        productTransactionRow.Description3 = product.Description3;
        // Missing product dimensions are stored as 0.
        productTransactionRow.Dimension1 = product.Dimension1.GetValueOrDefault();
        productTransactionRow.Dimension2 = product.Dimension2.GetValueOrDefault();
        productTransactionRow.Dimension3 = product.Dimension3.GetValueOrDefault();
        productTransactionRow.MainMeasureUnitId = product.MainMeasureUnitId;
        productTransactionRow.AlternativeMeasureUnitId = product.AlternativeMeasureUnitId;
        productTransactionRow.MainQuantity = quantity;
        
        // Grammage is still unset on the row at this point, so the conversion receives the
        // product's grammage; it is copied from the product after the conversion.
        productTransactionRow.ProductId.TryConvert(productTransactionRow.MainMeasureUnitId, productTransactionRow.AlternativeMeasureUnitId, productTransactionRow.Dimension1, productTransactionRow.Dimension2, product.Grammage.GetValueOrDefault(), productTransactionRow.MainQuantity, out decimal alternativeValue);
        // Math.Round without a mode rounds midpoints to even, unlike the away-from-zero rounding
        // used for consumption quantities.
        productTransactionRow.AlternativeQuantity = Math.Round(alternativeValue, product.ProductGroup.DecimalsNumber);
        productTransactionRow.Grammage = product.Grammage;
        productTransactionRow.ProductCategoryId = product.ProductCategoryId;
        productTransactionRow.ConaiId = product.ConaiId;
        productTransactionRow.ProductionOrderRowId = productionOrderRowRoutingStatus.ProductionOrderRowId;
        productTransactionRow.ExternalEventId = externalEventId;
        productTransactionRow.CreationDate = DateTime.Now;
        await productTransactionRow.DustCleanerAsync(dbContext);
        // The row is added to the transaction's collection only after DustCleanerAsync has been
        // awaited on it.
        productTransaction.ProductTransactionRows.Add(productTransactionRow);
        
        return productTransactionRow;
    }
    
    
    /// <summary>
    /// Sequence 0 means the component without a routing; First throws when there is none. Other
    /// sequences return the first live component whose routing has that sequence, or null.
    /// </summary>
    public static BomComponent? _getBomComponent(List<BomComponent>? bomComponents, int sequence)
    {
        if (sequence == 0)
        {
            return bomComponents.First(x => !x.BomRoutingId.HasValue);
        }

        return bomComponents.Where(x => x.BomRoutingId.HasValue && x.BomRouting.Sequence == sequence && !x.IsDeleted).FirstOrDefault();
    }
    
    /// <summary>
    /// Loads the routing status by id, which must exist because FirstAsync throws otherwise.
    /// Returns the product of the live BOM component at the sequence, or 0 when no component
    /// matches.
    /// </summary>
    private static async Task<int> _getBomProductBySequence(int productionOrderRowRoutingStatusId, int sequence, ErpDatabaseContainer dbContext)
    {
        var bomComponents = (await dbContext.ProductionOrderRowRoutingStatus.Include(nameof(ProductionOrderRowRoutingStatus.Machine)).Include(nameof(ProductionOrderRowRoutingStatus.ProductionOrderRow) + "." + nameof(ProductionOrderRow.Product) + "." + nameof(Product.Boms) + "." + nameof(Bom.BomComponents) + "." + nameof(BomComponent.BomRouting) + "." + nameof(BomRouting.Machine)).Where(x => x.Id == productionOrderRowRoutingStatusId).FirstAsync()).ProductionOrderRow.Product.Boms.FirstOrDefault(x=> !x.IsDeleted)?.BomComponents.Where(x=> !x.IsDeleted).ToList();
        var productId = _getBomComponent(bomComponents, sequence)?.ProductId;
        
        return productId.GetValueOrDefault();
    }

    /// <summary>
    /// Multiplies NumberOut / NumberIn for the routings from the last sequence down to the target
    /// component. An output component stops before its own routing; an input component stops after
    /// it. Example: seq 3 is 1 in / 2 out and seq 2 is 1 in / 4 out. Output at seq 2 gives 2; input
    /// at seq 2 gives 2 * 4 = 8.
    /// </summary>
    private static decimal _getScale(DRDataTransferOutOrderStatus orderStatus, List<BomComponent> bomComponents, int sequence, bool isInputMaterial)
    {
        var scale = decimal.One;
        var bomComponent = _getBomComponent(bomComponents, sequence);
        
        // Components without a routing sort as 0 and so come last.
        foreach (var bc in bomComponents.OrderByDescending(x => x.BomRouting?.Sequence ?? 0))
        {
            // Reaching a component without a routing ends the walk with the scale built so far.
            if (bc.BomRoutingId.IsNullOrZero())
            {
                return scale;
            }

            if (ReferenceEquals(bc, bomComponent) && !isInputMaterial)
            {
                return scale;
            }

            var numberOut = bc.BomRouting.NumberOut;
            var numberIn = bc.BomRouting.NumberIn;
            scale = (scale / numberIn) * numberOut;

            if (ReferenceEquals(bc, bomComponent))
            {
                return scale;
            }
        }
        return scale;
    }
    
    /// <summary>
    /// Decides whether the reported to-stock quantity is booked. The product must be a corrugated
    /// sheet, and _getValidProductsINProductTransaction must show qualifying order rows.
    /// </summary>
    private static async Task<bool> _shouldConsiderToStockQuantity(ErpDatabaseContainer dbContext,Product product, int inputSequence, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int depositId)
    {
        var corrugatedCardboardProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:CorrugatedSheet");
        // Any other product type books no to-stock quantity.
        if (product.ProductGroup.Material.ProductTypeId != corrugatedCardboardProductTypeId)
        {
            return false;
        }
        
        var results = await _getValidProductsINProductTransaction(dbContext, product, inputSequence, productionOrderRowRoutingStatus,  depositId);
        // True only when at least one result carries a production order row and no result carries
        // a reservation row.
        return results.Any(x=>x.ProductionOrderRowId.HasValue) && results.All(x=> !x.ReservationRowId.HasValue);
    }
    
}
