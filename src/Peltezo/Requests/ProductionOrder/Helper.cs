/*
 * Sends a production order row's suspended pallets to the Peltezo API as one production request
 * and, once it is accepted, confirms those pallets in the ERP database. CreateOrUpdate finds the
 * pallets and gets a product transaction row for them. It then has _buildBody assemble produced,
 * used and expense lines, and the used-line method is chosen by the current business unit. Body
 * building collects PeltezoException items from every step and throws them together at the end. A
 * failure while building, a status other than 200 or 201, or an empty response soft-deletes the
 * row through _deleteUnusedRow. After a success the pallets are confirmed, the transaction's state
 * is set, and the returned guid is stored.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects.ProductionOrder;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.ComboBoxItems;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Helpers;
using ERP.Domain.Objects.IntegratedUnits.Dispatches;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.MathExtensions;
using RestSharp;
using Body = CyroNor.Peltezo.Objects.ProductionOrder.Body;
using Response = CyroNor.Peltezo.Objects.ProductionOrder.Response;
using UsedLine = CyroNor.Peltezo.Objects.ProductionOrder.UsedLine;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        /// <summary>
        /// Builds a fresh list on every access, so no caller can change a shared copy. _buildBody
        /// applies each path as an Include: the order with its rows (needed for the document number
        /// and for multi-BOM sibling rows), and the product's main measure unit.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "Order", "Order.ProductionOrderRows", "Product.MainMeasureUnit"
        };

        /// <summary>
        /// The argument is matched against Pallet.ProductionOrderRowId and is loaded by _buildBody
        /// as a ProductionOrderRow id, so it identifies a production order row. The deserialized
        /// API response is returned only after the local database has been updated.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int productionOrderId)
        {
            List<int> palletIds;
            // Declared outside the try so the catch and the response checks can soft-delete the
            // row. While it is null no row has been obtained, and _deleteUnusedRow does nothing.
            int? productTransactionRowId = null;
            var request = new RestRequest(RoutesManager.ProductionOrder, Method.Post);
            try
            {
                using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // Only pallets whose inbound row is still suspended are sent. An empty set
                    // throws before any row is obtained, so the catch has nothing to delete.
                    var pallets = await _getSuspendedPallets(dbContext, productionOrderId);
                    if (!pallets.Any())
                    {
                        throw new PeltezoExceptions("Error Building Body", "Nothing to produce");
                    }

                    // The row is derived from the first pallet's inbound transaction only; the
                    // other pallets' transactions are not consulted.
                    var productTransactionRow = await _getUnsuspendedRow(dbContext, pallets.First());
                    productTransactionRowId = productTransactionRow.Id;
                    var requestBody = await _buildBody(productionOrderId, pallets, productTransactionRowId, true);
                    // The ids are kept because this context is disposed at the end of the using
                    // block; after the call the pallets are reloaded by id in a new context.
                    palletIds = pallets.Select(x => x.Id).ToList();
                    request.AddJsonBody(requestBody);
                }
            }
            catch (Exception e)
            {
                // The using block has already disposed its context, so _deleteUnusedRow opens its
                // own. An existing PeltezoExceptions is rebuilt from its item list so the
                // aggregated row errors from _buildBody survive. Any other exception, such as an
                // InvalidOperationException from an unset MachineId or ProductionOrderRowId,
                // becomes a single "Error Building Body" item.
                await _deleteUnusedRow(productTransactionRowId);
                if (e is PeltezoExceptions exception) throw new PeltezoExceptions(exception.Exceptions);
                throw new PeltezoExceptions("Error Building Body", e.Message);
            }

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            // Only 200 OK and 201 Created count as success. Any other status, including the zero
            // status RestSharp reports when no response arrives, deletes the row and throws with
            // the status and body text.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                await _deleteUnusedRow(productTransactionRowId);
                throw new PeltezoExceptions("Api Error", $@"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // A success status whose body could not be deserialized into Response also undoes the
            // row, because the guid is needed for StoreGuid below.
            if (response.Data == null)
            {
                await _deleteUnusedRow(productTransactionRowId);
                throw new PeltezoExceptions("Response Data Error", $@"{response.StatusCode}");
            }

            if (response.Data != null)
            {
                using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // Reloaded by the captured ids, with the same inbound transaction include as
                    // the first load.
                    var pallets = await dbContext.Pallets.Where(x => palletIds.Contains(x.Id)).Include("InboundProductTransactionRow.ProductTransaction").ToListAsync();

                    foreach (var pallet in pallets)
                    {
                        // Each pallet is confirmed against the current row id. The id is then
                        // replaced with that pallet's inbound row id, so the next pallet and the
                        // state update below use the new value. The .Value call throws if the
                        // inbound row id is left null.
                        await TransformationHelpers.ConfirmPallet(pallet, dbContext, true, productTransactionRowId);
                        productTransactionRowId = pallet.InboundProductTransactionRowId.Value;
                    }

                    var productTransaction = await dbContext.ProductTransactionRows.Where(x => x.Id == productTransactionRowId).Select(x => x.ProductTransaction).FirstAsync();
                    // The transaction that owns the last row id moves to the state id read from
                    // settings. This change and the pallet confirmations are written together by
                    // the single SaveChangesAsync.
                    productTransaction.StateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:SentForAccounting");

                    await dbContext.SaveChangesAsync();
                    // The API guid is stored against the final row id only after the save has
                    // succeeded.
                    BaseHelper.StoreGuid(productTransactionRowId.Value, response.Data.guid, "ProductTransactionRows");
                }
            }

            return response.Data;
        }

        /// <summary>
        /// Finds the product transaction that matches the pallet's inbound transaction type,
        /// machine, deposit and document date together with the pallet's product. It then finds the
        /// row for the pallet's production order row and product. MachineId and
        /// ProductionOrderRowId must both be set, otherwise .Value throws
        /// InvalidOperationException.
        /// </summary>
        private static async Task<ProductTransactionRow> _getUnsuspendedRow(ErpDatabaseContainer dbContext, Pallet pallet)
        {
            var productTransaction = await TransformationHelpers.GetProductTransaction(pallet.InboundProductTransactionRow.ProductTransaction.TransactionTypeId, pallet.InboundProductTransactionRow.ProductTransaction.MachineId.Value, pallet.InboundProductTransactionRow.ProductTransaction.DepositId, pallet.InboundProductTransactionRow.ProductTransaction.DocumentDate, pallet.ProductId, dbContext, true, false);
            return await TransformationHelpers.GetProductTransactionRow(productTransaction.Id, pallet.ProductionOrderRowId.Value, pallet.ProductId, dbContext, true, false, true);
        }

        private static async Task<List<Pallet>> _getSuspendedPallets(ErpDatabaseContainer dbContext, int productionOrderRowId)
        {
            var code = DRUtils.PalletStatusProductionTransactionTypeCode;
            // If no transaction type has this code, FirstOrDefaultAsync yields 0 and the filter
            // below compares against 0.
            var transactionTypeId = await dbContext.TransactionTypes.Where(x => x.Code == code).Select(x => x.Id).FirstOrDefaultAsync();
            // Deleted pallets are excluded. The inbound transaction is included because
            // _getUnsuspendedRow reads its fields.
            return await dbContext.Pallets
                .Where(x => x.InboundProductTransactionRow.IsSuspended && x.InboundProductTransactionRow.ProductTransaction.TransactionTypeId == transactionTypeId && x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted)
                .Include("InboundProductTransactionRow.ProductTransaction")
                .ToListAsync();
        }

        /// <summary>
        /// Soft-deletes a row obtained for a failed send. Null and zero ids are ignored. An id with
        /// no matching row makes FirstAsync throw.
        /// </summary>
        private static async Task _deleteUnusedRow(int? productTransactionRowId)
        {
            if (productTransactionRowId.IsNullOrZero()) return;
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var productionTransactionRow = await dbContext.ProductTransactionRows.Where(x => x.Id == productTransactionRowId.Value).Include("ProductTransaction.ProductTransactionRows").FirstAsync();
                productionTransactionRow.IsDeleted = true;
                // The parent transaction is soft-deleted as well when no other undeleted row
                // remains. For example, with row 5 already deleted and row 7 being deleted, the
                // transaction is deleted too.
                if (!productionTransactionRow.ProductTransaction.ProductTransactionRows.Where(x => x.Id != productTransactionRowId.Value && !x.IsDeleted).Any())
                {
                    productionTransactionRow.ProductTransaction.IsDeleted = true;
                }

                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Loads the row with DefaultIncludes, then adds one produced line, used lines per job and
        /// expense lines per row. Errors from every step are collected so a single call reports all
        /// problems, and they are thrown as one PeltezoExceptions at the end. If the id matches no
        /// row, the next line throws NullReferenceException.
        /// </summary>
        public static async Task<Body> _buildBody(int id, List<Pallet> pallets, int? productTransactionRowId, bool includeProducedRows = true)
        {
            ProductionOrderRow mainProductionOrderRow;
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var productionOrderRowQuery = dbContext.ProductionOrderRows.Where(x => x.Id == id);
                foreach (var property in DefaultIncludes)
                {
                    productionOrderRowQuery = productionOrderRowQuery.Include(property);
                }

                mainProductionOrderRow = await productionOrderRowQuery.Where(x => x.Id == id).FirstOrDefaultAsync();
                // Example: document number 4512 with RowNumber 0 gives "4512.01", and RowNumber 11
                // gives "4512.12".
                var productionOrder = $"{mainProductionOrderRow.Order.DocumentNumber}.{mainProductionOrderRow.RowNumber + 1:00}";
                var warehouseCode = string.Empty;
                // An unknown business unit keeps an empty warehouse code instead of failing.
                switch (BaseHelper.GetBusinessUnit())
                {
                    case "Packaging":
                        warehouseCode = "SCZ-PIN";
                        break;
                    case "Bolsas y Sacos":
                        warehouseCode = "CBBA-PIN";
                        break;
                    case "Corrugado":
                        warehouseCode = "LPZ-PIN";
                        break;
                }

                // jalvovikId joins the business unit and the row id, e.g. "Corrugado-57"; a null
                // row id becomes 0.
                var productionOrderBody = new Body
                {
                    jalvovikId = $@"{BaseHelper.GetBusinessUnit()}-{productTransactionRowId.GetValueOrDefault()}",
                    warehouseCode = warehouseCode,
                    notes = string.Empty,
                    jalvovikProductionOrder = productionOrder,
                    usedLines = new List<UsedLine>(),
                    expenseLines = new List<ExpenseLine>(),
                    producedLines = new List<ProducedLine>(),
                };
                var rowsExceptions = new List<PeltezoException>();

                // Shared by all job groups. Each successful _buildUsedRowLines overwrites it, and
                // a failed one leaves the previous group's value (or 1) for the expense lines.
                var usedRatio = 1m;
                try
                {
                    var producedRowBody = await _buildProducedRowBody(mainProductionOrderRow, pallets, dbContext, includeProducedRows);
                    productionOrderBody.producedLines.Add(producedRowBody);
                }
                catch (PeltezoExceptions exception)
                {
                    rowsExceptions.AddRange(exception.Exceptions);
                }

                var productionOrderRows = new List<ProductionOrderRow>
                {
                    mainProductionOrderRow
                };

                var hasMultiBom = await dbContext.MultiBoms.Where(x => x.ProductId == mainProductionOrderRow.ProductId && !x.IsDeleted).AnyAsync();
                // For a multi-BOM order whose product has an undeleted MultiBom, the main row is
                // replaced by the order's other undeleted rows, which are processed instead.
                // Otherwise only the main row is processed.
                if (!mainProductionOrderRow.Order.MultiBomId.IsNullOrZero() & hasMultiBom)
                {
                    productionOrderRows = mainProductionOrderRow.Order.ProductionOrderRows.Where(x => x.Id != mainProductionOrderRow.Id && !x.IsDeleted).ToList();
                }

                // Rows that share a JobNumber form one job. Used lines are built once from the
                // job's first row, and expense lines are built for every row in the job.
                foreach (var productionOrderJob in productionOrderRows.GroupBy(x => x.JobNumber))
                {
                    var productionOrderRow = productionOrderJob.First();
                    // Example: pallets of 100 and 150 give 250, and a multi-BOM component ratio of
                    // 0.4 turns that into 100. No pallets give 0, and a missing ratio defaults to
                    // 1.
                    var totalQuantity = pallets.Select(x => x.Quantity).DefaultIfEmpty(0m).Sum();
                    if (!mainProductionOrderRow.Order.MultiBomId.IsNullOrZero() & hasMultiBom)
                    {
                        var ratio = await dbContext.MultiBomComponents.Where(x => x.Bom.ProductId == productionOrderRow.ProductId && x.MultiBomId == productionOrderRow.Order.MultiBomId).Select(x => x.Ratio).DefaultIfEmpty(1).FirstOrDefaultAsync();
                        totalQuantity *= ratio;
                    }

                    try
                    {
                        usedRatio = await _buildUsedRowLines(productionOrderRow, productionOrderBody, totalQuantity, dbContext);
                    }
                    catch (PeltezoExceptions exception)
                    {
                        rowsExceptions.AddRange(exception.Exceptions);
                    }

                    int? machineId = null;
                    var isFirstRow = true;
                    // The first row of each job gets a null machine id; later rows get the machine
                    // from _getEndOfJobMachineId.
                    foreach (var currentProductionOrderRow in productionOrderJob)
                    {
                        machineId = await _getEndOfJobMachineId(dbContext, currentProductionOrderRow);
                        totalQuantity = pallets.Select(x => x.Quantity).DefaultIfEmpty(0m).Sum();
                        if (!currentProductionOrderRow.Order.MultiBomId.IsNullOrZero() & hasMultiBom)
                        {
                            var ratio = await dbContext.MultiBomComponents.Where(x => x.Bom.ProductId == productionOrderRow.ProductId && x.MultiBomId == productionOrderRow.Order.MultiBomId).Select(x => x.Ratio).DefaultIfEmpty(1).FirstOrDefaultAsync();
                            totalQuantity *= ratio;
                        }

                        try
                        {
                            // Expense lines use the produced line's quantity, not totalQuantity.
                            // If the produced-line step failed, the list is empty and First throws
                            // InvalidOperationException, which these catches do not handle.
                            await _buildExpensedRowLines(currentProductionOrderRow, productionOrderBody.producedLines.First().quantity, productionOrderBody, dbContext, usedRatio, isFirstRow ? null : machineId);
                        }
                        catch (PeltezoExceptions exception)
                        {
                            rowsExceptions.AddRange(exception.Exceptions);
                        }

                        isFirstRow = false;
                    }

                    machineId = null;
                }

                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return productionOrderBody;
            }
        }

        /// <summary>
        /// Returns the machine of the first BOM routing of the row's product that has NumberOut
        /// above 1 or uses a material of the Cutter product type. It returns 0 when no routing
        /// matches. The routings are not ordered, so when several match, the database's order
        /// decides.
        /// </summary>
        private static async Task<int> _getEndOfJobMachineId(ErpDatabaseContainer dbContext, ProductionOrderRow productionOrderRow)
        {
            var cutterProductTypeId = ProductGroupProductTypes.Cutter;
            var bomRoutings = await dbContext.BomComponents.Where(x => !x.IsDeleted && x.BomRouting != null && x.Bom.ProductId == productionOrderRow.ProductId).Where(x => !x.BomRouting.IsDeleted).Select(x => x.BomRouting).ToListAsync();
            foreach (var bomRouting in bomRoutings)
            {
                if (bomRouting.NumberOut > 1)
                {
                    return bomRouting.MachineId;
                }

                if (await dbContext.BomRoutingMaterials.Where(x => !x.IsDeleted && x.BomRoutingId == bomRouting.Id && x.Product.ProductGroup.Material.ProductTypeId == cutterProductTypeId).AnyAsync())
                {
                    return bomRouting.MachineId;
                }
            }

            return 0;
        }

        /// <summary>
        /// Picks the used-line calculation by business unit. Each calculation adds lines to the
        /// body and returns a ratio, which _buildBody passes on to the expense lines. An unknown
        /// unit adds nothing and returns 1. Errors are rewrapped so the caller always receives
        /// PeltezoExceptions.
        /// </summary>
        private static async Task<decimal> _buildUsedRowLines(ProductionOrderRow productionOrderRow, Body productionOrderBody, decimal totalQuantity, ErpDatabaseContainer dbContext)
        {
            var ratio = 1m;
            var rowsExceptions = new List<PeltezoException>();
            switch (BaseHelper.GetBusinessUnit())
            {
                case "Packaging":
                    try
                    {
                        ratio = await ConvertRequirementsToProductionOrderBody(productionOrderRow, dbContext, totalQuantity, productionOrderBody);
                    }
                    catch (PeltezoExceptions exception)
                    {
                        rowsExceptions.AddRange(exception.Exceptions);
                    }
                    break;
                case "Bolsas y Sacos":
                    try
                    {
                        ratio = await _addUsedRows(productionOrderBody, productionOrderRow, totalQuantity, dbContext);
                    }
                    catch (PeltezoExceptions exception)
                    {
                        rowsExceptions.AddRange(exception.Exceptions);
                    }
                    break;
                case "Corrugado":
                    try
                    {
                        ratio = await PerformPaperCalculationsForRePalletize(productionOrderBody, productionOrderRow, dbContext, totalQuantity);
                    }
                    catch (PeltezoExceptions exception)
                    {
                        rowsExceptions.AddRange(exception.Exceptions);
                    }
                    break;
            }

            if (rowsExceptions.Any())
            {
                throw new PeltezoExceptions(rowsExceptions);
            }

            return ratio;
        }

        /// <summary>
        /// Accumulates a quantity per paper type and skips null or empty types. Example: adding "K"
        /// 10 and then "K" 5 leaves 15.
        /// </summary>
        private static void _addPaperType(Dictionary<string, decimal> paperTypeKgs, string paperType, decimal quantity)
        {
            if (string.IsNullOrEmpty(paperType)) return;
            if (paperTypeKgs.ContainsKey(paperType))
            {
                paperTypeKgs[paperType] += quantity;
            }
            else
            {
                paperTypeKgs.Add(paperType, quantity);
            }
        }

        /// <summary>
        /// Uses the trimmed product code as the sku; shouldAddCode does not affect the result.
        /// Math.Round uses banker's rounding to four places, so 0.12345 becomes 0.1234 and 0.12355
        /// becomes 0.1236.
        /// </summary>
        private static async Task<ExpenseLine> _buildUsedRowBody(ERP.Database.Product product, string measureUnitExternalCode, decimal quantity, bool shouldAddCode)
        {
            var expenseLine = new ExpenseLine
            {
                sku = product.Code.Trim(),
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(measureUnitExternalCode),
                quantity = Math.Round(quantity, 4)
            };

            return expenseLine;
        }

        /// <summary>
        /// When GetPKGSku yields a sku that contains "PKG-", the line becomes a value line. Its
        /// unit switches to "BOB" and the already rounded quantity is multiplied by the product
        /// value, with no further rounding.
        /// </summary>
        private static async Task<ExpenseLine> _buildUsedRowBody(ERP.Database.Product product, string measureUnitExternalCode, decimal quantity)
        {
            var expenseLine = new ExpenseLine
            {
                sku = BaseHelper.GetPKGSku(product),
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(measureUnitExternalCode),
                quantity = Math.Round(quantity, 4)
            };

            if (expenseLine.sku.Contains("PKG-"))
            {
                // Example: a StandardPriceD of 10 gives 69.6, and a quantity of 2.5 then becomes
                // 174. A null or zero price falls back to Api.GetProductMonthlyValue.
                var productValue = product.StandardPriceD.GetValueOrDefault() * 6.96m;
                if (((decimal?)productValue).IsNullOrZero()) productValue = await Api.GetProductMonthlyValue(product.Id);
                expenseLine.unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid("BOB");
                expenseLine.quantity *= productValue;
            }

            return expenseLine;
        }

        /// <summary>
        /// The sku is "STD-" plus the paper type for the two listed units and stays empty for any
        /// other unit. The product, date and context do not affect the line.
        /// </summary>
        private static async Task<ExpenseLine> _buildUsedRowBody(ERP.Database.Product product, string measureUnitExternalCode ,decimal quantity, string paperType, ErpDatabaseContainer dbContext, DateTime productionDate)
        {
            var sku = string.Empty;
            switch (BaseHelper.GetBusinessUnit())
            {
                case "Bolsas y Sacos":
                    sku = "STD-" + paperType;
                    break;
                case "Corrugado":
                    sku = "STD-" + paperType;
                    break;
            }

            var expenseLine = new ExpenseLine
            {
                sku = sku,
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(measureUnitExternalCode),
                quantity = Math.Round(quantity, 4)
            };
            return expenseLine;
        }
    }
}
