/*
 * Moves product data both ways between the ERP and SAP staging. WriteProduct runs a stored
 * procedure for one product id. SyncPendingProducts reads staging products, resolves their VAT,
 * measure units and category through sibling helpers, copies fields into new or existing Product
 * entities by reflection, and flags each staging row processed. Each product is saved in its own
 * context, and errors from all products are collected and thrown together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using CyroNor.SAP.Objects.Products;
using CyroNor.SAP.Requests.Vats;
using CyroNor.SAP.Requests.MeasureUnits;
using CyroNor.SAP.Requests.ProductCategories;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.SAP.Requests.Products
{
    public static class Helper
    {
        public static async Task WriteProduct(int productId)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    // The procedure receives just the product id as @p0.
                    await dbContext.Database.ExecuteSqlCommandAsync("EXEC SAP_WriteProduct @p0", productId);
                }
                catch (Exception e)
                {
                    throw new SAPExceptions("Error on writing DYNA_Product", e.Message);
                }
            }

        }

        /// <summary>
        /// Runs every pending staging product, or only those matching specificCode, through
        /// create/update. Products are saved one by one, so earlier successes stay saved when a
        /// later one fails. Nothing to read is reported as an error.
        /// </summary>
        public static async Task SyncPendingProducts(string specificCode = null)
        {
            // Property names that may be overwritten on products that already exist; new products
            // receive every writable property.
            var updateFields = BaseHelper.GetConfiguration("Products");
            List<SAPProduct> sapProducts = null;
            try
            {
                sapProducts = await _getPendingProducts(specificCode);
            }
            catch (Exception e)
            {
                throw new SAPExceptions("Error on reading SAP_Products", e.Message);
            }

            if (!sapProducts.Any())
                throw new SAPExceptions("Nothing to read from SAP_Products", "");

            var rowsExceptions = new List<SAPException>();

            foreach (var sapProduct in sapProducts)
            {
                try
                {
                    await _createOrUpdate(
                        sapProduct,
                        updateFields);
                }
                catch (Exception e)
                {
                    // SAPExceptions add their whole inner list, while other exceptions become one
                    // generic entry, so the loop continues with the next product.
                    if (e is SAPExceptions)
                        rowsExceptions.AddRange((e as SAPExceptions).Exceptions);
                    else
                        rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", e.Message).Exceptions);
                }
                // Runs after the try/catch, so a product whose create or update failed is still
                // flagged processed. An exception from this call itself ends the loop.
                await _callBackProduct(sapProduct.Code);
            }

            if (rowsExceptions.Any())
                throw new SAPExceptions(rowsExceptions);
        }

        private static async Task<List<SAPProduct>> _getPendingProducts(
            string specificCode = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // A null specificCode is passed straight to the function; the rows are
                // materialised before the context is disposed.
                return await dbContext.Database.SqlQuery<SAPProduct>(
                    "SELECT * FROM dbo.SAP_GetProducts(@p0)",
                    specificCode
                ).ToListAsync();
            }

        }

        private static async Task _callBackProduct(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Flags every unprocessed staging row with this code, so duplicate pending rows
                // for one code are all closed by a single call.
                await dbContext.Database.ExecuteSqlCommandAsync(
                    "UPDATE dbo.SAP_Products SET LastUpdated = @p0, Processed = @p1 WHERE Code = @p2 AND Processed = 0",
                    DateTime.Now,
                    1,
                    code);
            }
        }

        /// <summary>
        /// The existing product is matched by code and product group together, with no soft-delete
        /// filter. A code reused across groups therefore creates one product per group.
        /// </summary>
        private static async Task _createOrUpdate(
            SAPProduct sapProduct,
            List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                Product product = await dbContext.Products.Where(
                    x => x.Code == sapProduct.Code
                    && x.ProductGroupId == sapProduct.ProductGroupId).FirstOrDefaultAsync();

                if (product == null)
                {
                    product = new Product();
                }

                sapProduct = await _parseSapProduct(
                    sapProduct
                );

                // Each writable Product property is copied from the SAPProduct property of the
                // same name, so SAPProduct must expose every one of those names. New products take
                // every value; existing ones take only names listed in updateFields.
                foreach (var property in product.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    var update = false;
                    if (product.IsNew) update = true;
                    if (!product.IsNew && updateFields.Contains(property.Name)) update = true;

                    if (update)
                        product.GetType().GetProperty(property.Name).SetValue(
                            product,
                            sapProduct.GetType().GetProperty(property.Name).GetValue(sapProduct)
                        );
                }

                // Only a newly constructed product is detached and added; a loaded one is tracked
                // and saved as modified.
                if (dbContext.Entry(product).State == EntityState.Detached)
                    dbContext.Products.Add(product);

                await BaseHelper.SaveChanges(dbContext);
            }
        }

        /// <summary>
        /// Fills each null or zero lookup id through the matching helper, which finds or creates
        /// the record in its own context. SAPExceptions are collected so that all lookup problems
        /// of a product surface together; other exceptions escape at once.
        /// </summary>
        private static async Task<SAPProduct> _parseSapProduct(
            SAPProduct sapProduct)
        {
            var rowsExceptions = new List<SAPException>();
            if (sapProduct.VatId.IsNullOrZero())
            {
                try
                {
                    // The SAP VAT code serves as both code and description of a created VAT
                    // record.
                    sapProduct.VatId = await Vats.Helper.CreateOrUpdate(
                        sapProduct.SAP_Vat,
                        sapProduct.SAP_Vat
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (((int?)sapProduct.MainMeasureUnitId).IsNullOrZero())
            {
                try
                {
                    // The main unit comes from the purchase measure unit code.
                    sapProduct.MainMeasureUnitId = await MeasureUnits.Helper.CreateOrUpdate(
                        sapProduct.SAP_PurchaseMeasureUnit
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (((int?)sapProduct.AlternativeMeasureUnitId).IsNullOrZero())
            {
                try
                {
                    // The alternative unit comes from the sale measure unit code, resolved
                    // independently of the main unit.
                    sapProduct.AlternativeMeasureUnitId = await MeasureUnits.Helper.CreateOrUpdate(
                        sapProduct.SAP_SaleMeasureUnit
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (sapProduct.ProductCategoryId.IsNullOrZero())
            {
                try
                {
                    sapProduct.ProductCategoryId = await ProductCategories.Helper.CreateOrUpdate(
                        sapProduct.SAP_ProductCategory
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            // Thrown after all four lookups were tried, so the caller gets the complete list for
            // this product.
            if (rowsExceptions.Any())
                throw new SAPExceptions(rowsExceptions);


            return sapProduct;
        }
    }
}
