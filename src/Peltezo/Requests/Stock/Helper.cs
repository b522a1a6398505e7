/*
 * Builds a snapshot of a deposit's stock at a given date from production-order-row stock results,
 * and can post it to the Peltezo stock endpoint. GetBodyObject only builds the body.
 * CreateOrUpdate builds it, posts it, and stores the returned guid against the deposit. Each stock
 * row becomes one line. A row is skipped when its product has no Peltezo guid or when its
 * DisableSyncStockWithPeltezo field is true. Errors from individual lines are collected and thrown
 * together once all rows are processed, and any other exception is wrapped with the "Error
 * Building Body" title.
 */
using CyroNor.Peltezo.Objects.Stock;
using ERP.Database;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.DatabaseContextManager;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Data.Entity;

namespace CyroNor.Peltezo.Requests.Stock
{
    public class Helper
    {
        /// <summary>
        /// Returns the same body CreateOrUpdate would send, without calling the API.
        /// </summary>
        public static async Task<Body> GetBodyObject(int depositId, DateTime atDate, int? productGroupId, int? productId, int? productCategoryId, int? productionOrderRowId)
        {
            try
            {
                return await _buildBody(depositId, atDate, productGroupId, productId, productCategoryId, productionOrderRowId);
            }
            catch (Exception e)
            {
                // An aggregated PeltezoExceptions is rethrown with its exception list. Any other
                // exception keeps only its message.
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }

                throw new PeltezoExceptions("Error Building Body", e.Message);
            }
        }
        public static async Task<Response> CreateOrUpdate(int depositId, DateTime atDate, int? productGroupId, int? productId, int? productCategoryId, int? productionOrderRowId)
        {
            RestRequest request = new RestRequest(RoutesManager.Stock, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(depositId, atDate, productGroupId, productId, productCategoryId, productionOrderRowId);
            }
            catch (Exception e)
            {
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }

                throw new PeltezoExceptions("Error Building Body", e.Message);
            }

            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Only 200 and 201 count as success; any other status raises an error carrying the
            // status, response content and description.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // The guid is stored only when the response was deserialized, so the next send for
            // this deposit reuses it through GetGuidFromId.
            if (response.Data != null)
            {
                BaseHelper.StoreGuid(depositId, response.Data.guid, "Deposits");
            }

            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");
            }

            return response.Data;
        }

        private static async Task<Body> _buildBody(int depositId, DateTime atDate, int? productGroupId, int? productId, int? productCategoryId, int? productionOrderRowId)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // The database query is filtered by deposit, date and the optional product, group,
                // category and production-order-row ids. When it returns no rows, the method stops
                // before any further lookups.
                List<GetProductionOrderRowStocksResult> productionOrderRowStocks = await dbContext.GetProductionOrderRowStocksAsync(null, atDate, productId, productGroupId, productCategoryId, false, true, productionOrderRowId, true, null, null, depositId, false, 0, null, new List<int>(), false, true);
                if (productionOrderRowStocks.Any() == false)
                    throw new PeltezoExceptions("Error Building Body", "No Stocks Available");

                var _finishedGoodId = ProductGroupProductTypes.FinishedGood;
                await dbContext.ProductGroups
                    .Where(x => x.Material.ProductTypeId == _finishedGoodId)
                    .Select(x => x.Id)
                    .ToListAsync();
                // This is the deposit's external code, sent as warehouseCode; it is null when no
                // deposit has this id.
                var deposiCode = await dbContext.Deposits
                    .Where(x => x.Id == depositId)
                    .Select(x => x.ExternalCode)
                    .FirstOrDefaultAsync();

                // Business unit appears both as its own field and as the prefix of jalvovikId.
                var stockBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(depositId, "Deposits"),
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{depositId}",
                    warehouseCode = deposiCode,
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    notes = string.Empty,
                    lines = new List<Line>()
                };

                // Line failures are gathered here so one bad row does not hide the errors of the
                // others.
                var rowsExceptions = new List<PeltezoException>();
                foreach (var productionOrderRowStock in productionOrderRowStocks)
                {
                    try
                    {
                        var stockBodyLine = await _buildLineBody(productionOrderRowStock, dbContext);

                        // A null line means the row was deliberately skipped, not that it failed.
                        if (stockBodyLine == null)
                        {
                            continue;
                        }

                        stockBody.lines.Add(stockBodyLine);
                    }
                    catch (PeltezoExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }
                // This check runs before the error check. If every row failed or was skipped, the
                // caller sees "No Stocks Available" rather than the collected row errors.
                if (stockBody.lines.Any() == false)
                    throw new PeltezoExceptions("Error Building Body", "No Stocks Available");

                if (rowsExceptions.Any())
                    throw new PeltezoExceptions(rowsExceptions);

                return stockBody;
            }
        }

        /// <summary>
        /// Returns null to skip the row when the product has no guid or the row's sync flag is set.
        /// Otherwise, it maps the total deposit stock and the order document number into a line.
        /// </summary>
        private static async Task<Line> _buildLineBody(GetProductionOrderRowStocksResult productionOrderRowStock, ErpDatabaseContainer dbContext)
        {
            var productGuid = await Api.GetProductGuid(productionOrderRowStock.ProductId, false);

            if (string.IsNullOrEmpty(productGuid))
            {
                return null;
            }

            // _shouldSyncStock returns the value of DisableSyncStockWithPeltezo, so true here
            // means the row is left out.
            if (await _shouldSyncStock(productionOrderRowStock.ProductionOrderRowId))
            {
                return null;
            }

            return new Line
            {
                productGuid = productGuid,
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(productionOrderRowStock.MeasureUnitCode),
                quantity = productionOrderRowStock.StocksReportTotalDepositsStock,
                lotName = productionOrderRowStock.OrderDocumentNumber
            };
        }

        /// <summary>
        /// Reads the non-deleted DisableSyncStockWithPeltezo value for this ProductionOrderRows
        /// record, using a separate database context.
        /// </summary>
        private static async Task<bool> _shouldSyncStock(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var value = await dbContext.AdditionalFields
                    .Where(
                        x => x.AdditionalFieldDefinition.Name == "DisableSyncStockWithPeltezo" &&
                        x.AdditionalFieldDefinition.Table.Name == "ProductionOrderRows" &&
                        x.IsDeleted == false &&
                        x.RecordId == id
                    ).Select(x => x.Value).FirstOrDefaultAsync();

                // bool.TryParse accepts "true" or "false" in any letter case. A missing, empty or
                // unparseable value gives false, so the row is synced.
                if (string.IsNullOrEmpty(value) == false && bool.TryParse(value, out bool disableSync))
                {
                    return disableSync;
                }

                return false;
            }
        }
    }
}
