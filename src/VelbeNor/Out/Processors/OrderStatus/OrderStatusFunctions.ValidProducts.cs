/*
 * Works out which products an order-status step may draw stock from and how much of each is on
 * hand. GetValidProducts returns either the given product alone or, for a corrugated sheet at the
 * first input, candidates gathered from stock transaction rows and reservation rows of the
 * production order row. ValidProduct.GetBalance then picks its stock query by whether a production
 * order row id is set.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Database.Components.Enums.Enums.Corr;
using ERP.Domain.Components;
using ERP.Domain.Enums;
using ERP.Domain.Helpers;
using ERP.Domain.MongoDataTransfer.Base;
using ERP.Domain.Services.Impl;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.DataTransfers;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Bson;
using MongoDB.Driver;
using ProductionOrderRowRoutingStatus = ERP.Database.ProductionOrderRowRoutingStatus;

#pragma warning disable CS0472

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{

    public static partial class OrderStatusFunctions
    {
        /// <summary>
        /// Only a corrugated sheet with inputSequence 0 takes the lookup branch, and that branch
        /// may return an empty list when nothing matches; every other case yields one entry tied to
        /// the routing status's production order row.
        /// </summary>
        public static async Task<List<ValidProduct>> GetValidProducts(ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int depositId, Product product, int inputSequence, ErpDatabaseContainer dbContext)
        {
            // Configured item ids: the corrugated sheet type selects both the branch and the rows,
            // the stock treatment filters reservation products, and the inbound and transformation
            // treatments decide which transactions count as stock.
            var treatmentId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupTreatments:Stock");
            var corrugatedSheetId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:CorrugatedSheet");
            var inboundId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Inbound");
            var transformationId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Transformation");

            //if current product is corrugated sheet
            if (product.ProductGroup.Material.ProductTypeId == corrugatedSheetId && inputSequence == 0)
            {
                // Stock rows count when their transaction is inbound, or a transformation with
                // positive main quantity and no external event; deleted rows are skipped and only
                // their products are loaded.
                var validProducts = new List<ValidProduct>();
                //find all stock rows
                var stockRows = await dbContext.ProductTransactionRows.Where(x => x.Product.ProductGroup.Material.ProductTypeId == corrugatedSheetId &&
                                                                                                                     x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId &&
                                                                                                                     (x.ProductTransaction.TransactionType.TreatmentId == inboundId || (x.ProductTransaction.TransactionType.TreatmentId == transformationId && x.MainQuantity > 0 &&
                                                                                                                     x.ExternalEventId == null)) &&
                                                                                                                     !x.IsDeleted).Select(x => x.Product).Include("ProductGroup.Material").ToListAsync();

                // Distinct compares Product instances by reference, so repeated rows collapse only
                // where the query returns the same object for a product.
                validProducts.AddRange(stockRows.Distinct().Select(x => new ValidProduct(depositId, x, productionOrderRowRoutingStatus.ProductionOrderRowId)));

                //find all reservation rows
                var reservationRows = await dbContext.ReservationRows.Where(x =>
                                                                                   x.Product.ProductGroup.Material.ProductTypeId == corrugatedSheetId &&
                                                                                   x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId &&
                                                                                   x.Product.ProductGroup.TreatmentId == treatmentId && !x.IsDeleted).Include("Product.ProductGroup.Material").ToListAsync();
                // Reservation candidates carry no production order row id, so GetBalance reads
                // general deposit stock for them; one entry is added per reservation row.
                var reservationValidProducts = reservationRows.Select(x => new ValidProduct(depositId, x.Product, null) { ReservationRowId = x.Id });
                validProducts.AddRange(reservationValidProducts);

                return validProducts;
            }

            //return ValidProduct which was passed on creation
            var validProduct = new ValidProduct(depositId, product, productionOrderRowRoutingStatus.ProductionOrderRowId);
            return new List<ValidProduct>() { validProduct };
        }
    }


    public class ValidProduct
    {
        public int DepositId { get; set; }
        public Product Product { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int? ReservationRowId { get; set; }

        public ValidProduct()
        {
        }

        /// <summary>
        /// The reservation row id is not set here; GetValidProducts assigns it through an
        /// initialiser.
        /// </summary>
        public ValidProduct(int depositId, Product product, int? productionOrderRowId = null)
        {
            DepositId = depositId;
            Product = product;
            ProductionOrderRowId = productionOrderRowId;
        }

        /// <summary>
        /// A null or zero production order row id gives the dated balance at documentDate;
        /// otherwise current stock restricted to that row is returned, and documentDate is not
        /// used.
        /// </summary>
        public async Task<decimal> GetBalance(ErpDatabaseContainer dbContext, DateTime documentDate)
        {
            if (ProductionOrderRowId.IsNullOrZero())
                return await StocksHelpers._getStockBalanceAsync(0, Product.Id, DepositId, documentDate, dbContext);

            return await StocksHelpers.GetProductCurrentStockAsync(false, dbContext, Product.Id, null, null, DepositId, productionOrderRowId: ProductionOrderRowId);
        }
    }
}
